/*
 * Arrhythmia display choice, numbered from 0: none, IHB or PAD.
 */
namespace WBP_Office.Enum
{
    public enum arrhythmiaDisplay : byte
    {
        NONE,
        IHB,
        PAD
    }
}
