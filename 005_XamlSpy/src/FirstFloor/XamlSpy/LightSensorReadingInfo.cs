using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Represents the reading from a light sensor.
    /// </summary>
    [DataContract(Name = "lsri")]
    public class LightSensorReadingInfo : SensorReadingInfo {
        /// <summary>
        /// Initializes a new instance of the <see cref="LightSensorReadingInfo"/> class.
        /// </summary>
        public LightSensorReadingInfo() {

        }

        /// <summary>
        /// Gets value of the illuminance in Lux.
        /// </summary>
        /// <value>
        /// Value of the illuminance in Lux.
        /// </value>
        [DataMember(Name = "i")]
        public double IlluminanceInLux { get; set; }

        /// <summary>
        /// Determines if the current reading has the same values as the specified.
        /// </summary>
        /// <param name="reading">Reading to compare.</param>
        /// <returns>
        /// <c>true</c> if the readings have the same values, otherwise <c>false</c>.
        /// </returns>
        public override bool HasEqualValue(SensorReadingInfo reading) {
            // A null reading or a reading of a different sensor type yields false.
            var readingValue = reading as LightSensorReadingInfo;
            // Compared with exact floating-point equality, with no tolerance.
            return readingValue != null &&
                   readingValue.IlluminanceInLux == this.IlluminanceInLux;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            // The placeholder is substituted with the illuminance value.
            return string.Format("Illuminance: {0} Lux", this.IlluminanceInLux);
        }
    }
}
