/*
 * Remote measurement states, each a distinct single-bit byte value.
 */
namespace WBP_Office.Enum
{
    public enum Status : byte
    {
        Wait_countdown_for_next_measurement = 0x01,
        Start_BP_measurement = 0x02,
        Manual_press_IO_to_stop_measurement = 0x04
    }
}
