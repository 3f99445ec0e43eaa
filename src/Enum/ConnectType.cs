/*
 * Names two connection modes by their byte values.
 */
namespace WBP_Office.Enum
{
    public enum ConnectType : byte
    {
        USBOnly = 0x55,
        BothOfUSBAndBT = 0x42,
    }
}
