/*
 * Wraps raw bytes, taking the command code from index 4, so arrays need five or more bytes.
 */
namespace WBP_Office.Class
{
    public class Message
    {      
        public Message(byte[] byteArray)
        {
            this.byteArray = byteArray;
            Command = (Enum.Command)byteArray[4];
        }
        internal byte[] byteArray { get; set; }
        internal Enum.Command Command { get; set; }
    }
}
