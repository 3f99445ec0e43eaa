/*
 * Int-backed codes for AFIB, CBP, both together, and NACK.
 */
namespace WBP_Office.Enum
{
    public enum Decrypt : int
    {
        AFIB = 0x11,
        CBP = 0x12,
        AFIB_AND_CBP = 0x13,
        NACK = 0x91,
    }
}
