// 代替廠商的 Connection 基礎函式庫 (無法取得): 只有 src/ 用到的成員, 依呼叫端寫成.
namespace Connection.Class {
    /// <summary>
    /// 解析完成的一則訊息
    /// </summary>
    public class Command {
        public byte CMD { get; set; }
        public object Data { get; set; }
    }

    /// <summary>
    /// 要送出的一則訊息
    /// </summary>
    public class Message {
        public Message(byte CMD, byte[] byteArray) {
            this.CMD = CMD;
            this.byteArray = byteArray;
        }
        public byte CMD { get; }
        public byte[] byteArray { get; }
    }
}
