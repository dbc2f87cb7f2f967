/*
 * Holds one battery sample, the charge percent and the remaining discharge time, as a data
 * contract with one-letter member names. HasEqualValue compares two samples field by field.
 */
namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Name = "bri")]
    public class BatteryReadingInfo : SensorReadingInfo
    {
        public BatteryReadingInfo()
        {
        }

        [DataMember(Name = "c")]
        public int RemainingChargePercent { get; set; }

        [DataMember(Name = "d")]
        public TimeSpan RemainingDischargeTime { get; set; }

        public override bool HasEqualValue(SensorReadingInfo reading)
        {
            var r = reading as BatteryReadingInfo;
            // A null reading or another sensor's reading fails the cast and counts as unequal.
            return r != null && r.RemainingChargePercent == this.RemainingChargePercent && r.RemainingDischargeTime == this.RemainingDischargeTime;
        }

        /// <summary>
        /// Returns the sensor's display name, not its current values.
        /// </summary>
        public override string ToString()
        {
            return "Battery State";
        }
    }
}
