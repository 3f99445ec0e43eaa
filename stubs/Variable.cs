// 代替廠商的 Connection 基礎函式庫 (無法取得): 只有 src/ 用到的成員, 依呼叫端寫成.
namespace Connection.Enum {
    public enum BaudRate {
        Speed_115200 = 115200,
    }
}

namespace Connection {
    /// <summary>
    /// 連線設定值
    /// </summary>
    public class Variable {
        public Variable(Enum.BaudRate BaudRate, int ProductID, int VendorID, BLE_Information BleSetting) {
            this.BaudRate = BaudRate;
            this.ProductID = ProductID;
            this.VendorID = VendorID;
            this.BleSetting = BleSetting;
        }
        public Enum.BaudRate BaudRate { get; }
        public int ProductID { get; }
        public int VendorID { get; }
        public BLE_Information BleSetting { get; }

        public class BLE_Information {
            public BLE_Information(string Name, string Service, string TX, string RX, int PayLoad) {
                this.Name = Name;
                this.Service = Service;
                this.TX = TX;
                this.RX = RX;
                this.PayLoad = PayLoad;
            }
            public string Name { get; }
            public string Service { get; }
            public string TX { get; }
            public string RX { get; }
            /// <summary>
            /// 一次 BLE 寫入的最大 byte 數
            /// </summary>
            public int PayLoad { get; }
        }
    }
}
