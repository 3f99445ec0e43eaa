/*
 * Holds a command code and payload, with the device byte fixed by Variable.
 */
namespace WBP_Office.Class
{
    public class Command
    {
        public Enum.Command CMD { get; set; }
        public byte Device => Variable.Device;
        public object Data { get; set; }
    }
}
