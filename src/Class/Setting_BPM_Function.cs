/*
 * Holds eight function select switches and packs them into, or unpacks them from, the one byte
 * Func_Set1. Equals compares only that byte, so all eight switches take part.
 */
using System.Collections;
using WBP_Office.Enum;

namespace WBP_Office.Class
{
    public class Setting_BPM_Function
    {
        /// <summary>
        /// The bit order differs from Setting_BPM.SoftSWSET1: bit 0 is Fun_SEL_AFib and bit 7 is
        /// Fun_SEL_RS232. E.g. AFib and Bluetooth set give bits 0 and 5, which is 0x21.
        /// Fun_SEL_AMPM sets bit 2 only for o12.
        /// </summary>
        internal byte Func_Set1
        {
            get
            {
                byte[] bytes = new byte[1];
                new BitArray(new[]
                {
                   Fun_SEL_AFib,Fun_SEL_CBP_algo,Fun_SEL_AMPM==AMPM.o12,
                   Fun_SEL_CBP_CL,Fun_SEL_AutoTest,Fun_SEL_Bluetooth,
                   Fun_SEL_UnitKpa,Fun_SEL_RS232,
               }).CopyTo(bytes, 0);
                return bytes[0];
            }
            set
            {
                // Reads each bit from the same position the getter writes it to.
                var bits = new BitArray(new[] { value });
                Fun_SEL_AFib = bits[0];
                Fun_SEL_CBP_algo = bits[1];
                Fun_SEL_AMPM = bits[2] ? AMPM.o12 : AMPM.o24;
                Fun_SEL_CBP_CL = bits[3];
                Fun_SEL_AutoTest = bits[4];
                Fun_SEL_Bluetooth = bits[5];
                Fun_SEL_UnitKpa = bits[6];
                Fun_SEL_RS232 = bits[7];
            }
        }
        public bool Fun_SEL_AFib { get; set; }
        public bool Fun_SEL_CBP_algo { get; set; }
        public AMPM Fun_SEL_AMPM { get; set; }
        public bool Fun_SEL_CBP_CL { get; set; }
        public bool Fun_SEL_AutoTest { get; set; }
        public bool Fun_SEL_Bluetooth { get; set; }
        public bool Fun_SEL_UnitKpa { get; set; }
        public bool Fun_SEL_RS232 { get; set; }
        public override bool Equals(object? obj)
        {
            Setting_BPM_Function? other = obj as Setting_BPM_Function;
            return other != null && other.Func_Set1.Equals(Func_Set1);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
