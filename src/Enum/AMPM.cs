/*
 * Clock format: o24 is 0 and o12 is 1, matching the packed switch bits.
 */
namespace WBP_Office.Enum
{
    public enum AMPM : byte
    {
        o24,
        o12,
    }
}
