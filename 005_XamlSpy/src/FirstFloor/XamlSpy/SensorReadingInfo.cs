namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "sri")]
    public abstract class SensorReadingInfo
    {
        protected SensorReadingInfo()
        {
        }

        [DataMember(Name = "ts")]
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// True when the reading is of the same sensor and carries the same values.
        /// </summary>
        public abstract bool HasEqualValue(SensorReadingInfo reading);
    }
}
