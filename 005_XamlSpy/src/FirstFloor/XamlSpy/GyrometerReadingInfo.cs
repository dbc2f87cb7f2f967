namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "gri")]
    public class GyrometerReadingInfo : SensorReadingInfo
    {
        public GyrometerReadingInfo()
        {
        }

        [DataMember(Name = "x")]
        public double AngularVelocityX { get; set; }

        [DataMember(Name = "y")]
        public double AngularVelocityY { get; set; }

        [DataMember(Name = "z")]
        public double AngularVelocityZ { get; set; }

        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as GyrometerReadingInfo;
            return r != null && r.AngularVelocityX == this.AngularVelocityX && r.AngularVelocityY == this.AngularVelocityY && r.AngularVelocityZ == this.AngularVelocityZ;
        }

        public override string ToString()
        {
            return "Gyrometer";
        }
    }
}
