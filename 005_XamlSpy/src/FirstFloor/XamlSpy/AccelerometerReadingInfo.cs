/*
 * Holds one accelerometer sample, an acceleration per axis, as a data contract with one-letter
 * member names. HasEqualValue compares two samples axis by axis, and ToString gives the sensor's
 * name rather than the values.
 */
namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "ari")]
    public class AccelerometerReadingInfo : SensorReadingInfo
    {
        public AccelerometerReadingInfo()
        {
        }

        [DataMember(Name = "x")]
        public double AccelerationX { get; set; }

        [DataMember(Name = "y")]
        public double AccelerationY { get; set; }

        [DataMember(Name = "z")]
        public double AccelerationZ { get; set; }
        
        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as AccelerometerReadingInfo;
            // Doubles are compared exactly. A null reading or another sensor's reading fails the
            // cast and counts as unequal.
            return r != null && r.AccelerationX == this.AccelerationX && r.AccelerationY == this.AccelerationY && r.AccelerationZ == this.AccelerationZ;
        }

        public override string ToString()
        {
            return "Accelerometer";
        }
    }
}
