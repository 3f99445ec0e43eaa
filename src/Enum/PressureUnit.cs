/*
 * mmHg is 0 and Kpa is 1, the same values as bit 7 in SoftSWSET1.
 */
namespace WBP_Office.Enum
{
    public enum PressureUnit : byte
    {
        Kpa = 0x01,
        mmHg = 0x00
    }
}
