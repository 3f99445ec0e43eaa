/*
 * Names three CBP data formats by byte value; 0x02 has no name.
 */
namespace WBP_Office.Enum
{
    public enum DataFormat : byte
    {
        No_CBP_Raw_Data = 0x00,
        Low_resolution_CBP_data = 0x01,
        Full_CBP_raw_data = 0x03
    }
}
