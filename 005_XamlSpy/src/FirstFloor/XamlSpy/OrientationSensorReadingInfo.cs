namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "osri")]
    public class OrientationSensorReadingInfo : SensorReadingInfo
    {
        public OrientationSensorReadingInfo()
        {
        }

        [DataMember(Name = "qw")]
        public double QuaternionW { get; set; }

        [DataMember(Name = "qx")]
        public double QuaternionX { get; set; }

        [DataMember(Name = "qy")]
        public double QuaternionY { get; set; }

        [DataMember(Name = "qz")]
        public double QuaternionZ { get; set; }

        [DataMember(Name = "m11")]
        public double RotationM11 { get; set; }

        [DataMember(Name = "m12")]
        public double RotationM12 { get; set; }

        [DataMember(Name = "m13")]
        public double RotationM13 { get; set; }

        [DataMember(Name = "m21")]
        public double RotationM21 { get; set; }

        [DataMember(Name = "m22")]
        public double RotationM22 { get; set; }

        [DataMember(Name = "m23")]
        public double RotationM23 { get; set; }

        [DataMember(Name = "m31")]
        public double RotationM31 { get; set; }

        [DataMember(Name = "m32")]
        public double RotationM32 { get; set; }

        [DataMember(Name = "m33")]
        public double RotationM33 { get; set; }

        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as OrientationSensorReadingInfo;
            return r != null && r.QuaternionW == this.QuaternionW && r.QuaternionX == this.QuaternionX && r.QuaternionY == this.QuaternionY && r.QuaternionZ == this.QuaternionZ && r.RotationM11 == this.RotationM11 && r.RotationM12 == this.RotationM12 && r.RotationM13 == this.RotationM13 && r.RotationM21 == this.RotationM21 && r.RotationM22 == this.RotationM22 && r.RotationM23 == this.RotationM23 && r.RotationM31 == this.RotationM31 && r.RotationM32 == this.RotationM32 && r.RotationM33 == this.RotationM33;
        }

        public override string ToString()
        {
            return "Orientation Sensor";
        }
    }
}
