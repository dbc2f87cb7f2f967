namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "cri")]
    public class CompassReadingInfo : SensorReadingInfo
    {
        public CompassReadingInfo()
        {
        }

        [DataMember(Name = "m")]
        public double HeadingMagneticNorth { get; set; }

        [DataMember(Name = "t")]
        public double? HeadingTrueNorth { get; set; }

        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as CompassReadingInfo;
            return r != null && r.HeadingMagneticNorth == this.HeadingMagneticNorth && r.HeadingTrueNorth == this.HeadingTrueNorth;
        }

        public override string ToString()
        {
            return "Compass";
        }
    }
}
