namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "sosri")]
    public class SimpleOrientationSensorReadingInfo : SensorReadingInfo
    {
        public SimpleOrientationSensorReadingInfo()
        {
        }

        [DataMember(Name = "o")]
        public string Orientation { get; set; }

        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as SimpleOrientationSensorReadingInfo;
            return r != null && r.Orientation == this.Orientation;
        }

        public override string ToString()
        {
            return "Simple Orientation Sensor";
        }
    }
}
