using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy {
    /// <summary>
    /// Represents the reading from an inclinometer sensor.
    /// </summary>
    [DataContract(Name="iri")]
    public class InclinometerReadingInfo : SensorReadingInfo {

        /// <summary>
        /// Initializes a new instance of the <see cref="InclinometerReadingInfo"/> class.
        /// </summary>
        public InclinometerReadingInfo() {

        }

        /// <summary>
        /// Gets value of the pitch in degrees.
        /// </summary>
        /// <value>
        /// Value of the pitch in degrees.
        /// </value>
        [DataMember(Name="p")]
        public double PitchDegrees { get; set; }

        /// <summary>
        /// Gets value of the roll in degrees.
        /// </summary>
        /// <value>
        /// Value of the roll in degrees.
        /// </value>
        [DataMember(Name = "r")]
        public double RollDegrees { get; set; }

        /// <summary>
        /// Gets value of the yaw in degrees.
        /// </summary>
        /// <value>
        /// Value of the yaw in degrees.
        /// </value>
        [DataMember(Name = "y")]
        public double YawDegrees { get; set; }

        /// <summary>
        /// Determines if the current reading has the same values as the specified.
        /// </summary>
        /// <param name="reading">Reading to compare.</param>
        /// <returns>
        /// <c>true</c> if the readings have the same values, otherwise <c>false</c>.
        /// </returns>
        public override bool HasEqualValue(SensorReadingInfo reading) {
            // A reading of another sensor type, or null, is never equal.
            var readingValue = reading as InclinometerReadingInfo;
            // Exact double comparison: values differing by rounding alone count as different
            // readings.
            return readingValue != null &&
                   readingValue.PitchDegrees == this.PitchDegrees &&
                   readingValue.RollDegrees == this.RollDegrees &&
                   readingValue.YawDegrees == this.YawDegrees;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString() {
            // The placeholders are substituted with the pitch, roll and yaw values.
            return string.Format("Pitch, Roll, Yaw: {0}, {1}, {2} °", this.PitchDegrees, this.RollDegrees, this.YawDegrees);
        }
    }
}
