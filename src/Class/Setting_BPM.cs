/*
 * Holds monitor settings: two pressure values, rest and interval times, a measure count, and eight
 * switches that SoftSWSET1 packs into and unpacks from a single byte. Equals compares the numeric
 * settings one by one and the switches through that packed byte, so two instances are equal when
 * all six compared values match.
 */
using System.Collections;
using WBP_Office.Enum;

namespace WBP_Office.Class
{
    public class Setting_BPM
    {
        public int AUS_HI_infPressure { get; set; }
        public int HI_infPressure { get; set; }
        /// <summary>
        /// Bit 0, the least significant, is SW_AUTO_hide, and the bits follow the array order up to
        /// bit 7 for SW_Kpa; e.g. only SW_CBP and Kpa set gives bits 4 and 7, which is 0x90. The
        /// enum switches set their bit only for o12 and Kpa.
        /// </summary>
        internal byte SoftSWSET1
        {
            get
            {
                byte[] bytes = new byte[1];
                new BitArray(new[]
                {
                   SW_AUTO_hide,SW_SEL_silent,SW_AUS_Hide,SW_AVG_no_include_first,
                   SW_CBP,SW_AFib,SW_AMPM==AMPM.o12,SW_Kpa==PressureUnit.Kpa
               }).CopyTo(bytes, 0);
                return bytes[0];
            }
            set
            {
                // Reads the bits back from the same positions the getter writes, so writing a byte
                // and then reading it returns the same value.
                var bits = new BitArray(new[] { value });
                SW_AUTO_hide = bits[0];
                SW_SEL_silent = bits[1];
                SW_AUS_Hide = bits[2];
                SW_AVG_no_include_first = bits[3];
                SW_CBP = bits[4];
                SW_AFib = bits[5];
                SW_AMPM = bits[6] ? AMPM.o12 : AMPM.o24;
                SW_Kpa = bits[7] ? PressureUnit.Kpa : PressureUnit.mmHg;
            }
        }
        public int RestTime { get; set; }
        public int IntervalTime { get; set; }
        public int AutoMeasureNumber { get; set; }
        public bool SW_AUTO_hide { get; set; }
        public bool SW_SEL_silent { get; set; }
        public bool SW_AUS_Hide { get; set; }
        public bool SW_AVG_no_include_first { get; set; }
        public bool SW_CBP { get; set; }
        public bool SW_AFib { get; set; }
        public AMPM SW_AMPM { get; set; }
        public PressureUnit SW_Kpa { get; set; }
        public override bool Equals(object? obj)
        {
            // Null or an object of another type gives false.
            Setting_BPM? other = obj as Setting_BPM;
            if (other == null)
            {
                return false;
            }
            if (other.AUS_HI_infPressure.Equals(AUS_HI_infPressure))
            {
                if (other.HI_infPressure.Equals(HI_infPressure))
                {
                    if (other.SoftSWSET1.Equals(SoftSWSET1))
                    {
                        if (other.RestTime.Equals(RestTime))
                        {
                            if (other.IntervalTime.Equals(IntervalTime))
                            {
                                if (other.AutoMeasureNumber.Equals(AutoMeasureNumber))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }


            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
