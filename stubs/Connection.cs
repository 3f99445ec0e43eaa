// 代替廠商的 Connection 基礎函式庫 (無法取得): 只有 src/ 用到的成員, 依呼叫端寫成.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Connection.Class;

namespace Connection {
    /// <summary>
    /// 連到一台血壓計的通道: USB 以 VendorID/ProductID, BLE 以 Name
    /// </summary>
    public abstract class ConnectedDevice {
        /// <summary>
        /// 代替系統的裝置列舉: 目前接上的裝置
        /// </summary>
        public static readonly List<ConnectedDevice> Present = new List<ConnectedDevice>();
        public int VendorID { get; protected set; }
        public int ProductID { get; protected set; }
        public string Name { get; protected set; }
        /// <summary>
        /// 裝置送來的 input report: [0x00, n, n 個資料 byte, 補齊]
        /// </summary>
        public event Action<byte[]> ReportReceived;
        public abstract void Write(byte[] bytes);
        protected void Report(byte[] report) {
            ReportReceived?.Invoke(report);
        }
    }

    /// <summary>
    /// 保持連線: Start 後每個 period 執行一次 action
    /// </summary>
    public class ConnectionKeep {
        private readonly TimeSpan period;
        private readonly Func<Task> action;
        private Timer timer;

        public ConnectionKeep(TimeSpan period, Func<Task> action) {
            this.period = period;
            this.action = action;
        }

        public void Start() {
            timer = new Timer(_ => action(), null, period, period);
        }
    }

    public abstract class Connection {
        protected int messageLength;
        protected List<byte> messageReceiced = new List<byte>();
        protected Command command;
        protected volatile bool SuccessResolve;
        protected Stopwatch stopwatch = new Stopwatch();
        protected ConnectionKeep ConnectionKeep { get; set; }
        private readonly object sendLock = new object();
        private readonly bool keepConnection;
        private ConnectedDevice device;

        public event Action<Command> OnReceived;

        public abstract Variable Variable { get; }

        protected Connection(string key, ConnectedDevice device) {
            Open(device);
        }

        protected Connection(string key) : this(key, false) {
        }

        protected Connection(string key, bool KeepConnection) {
            keepConnection = KeepConnection;
            Open(ConnectedDevice.Present.FirstOrDefault(x => (x.VendorID == Variable.VendorID && x.ProductID == Variable.ProductID)
                || (x.Name != null && x.Name == Variable.BleSetting.Name)));
        }

        private void Open(ConnectedDevice device) {
            this.device = device;
            if (device != null) {
                device.ReportReceived += ReceivedMessage;
                if (device.Name != null) {
                    InitBLE();
                }
            }
        }

        protected virtual void InitBLE() {
            if (keepConnection) {
                ConnectionKeep?.Start();
            }
        }

        /// <summary>
        /// 等待回覆的毫秒數; Result 為逾時後回傳的結果
        /// </summary>
        protected virtual int WaitForCallBack(byte Command, ref Command Result) {
            return 1000;
        }

        protected abstract byte[] GetEffectiveByte(byte[] Bytes);

        protected abstract void Resolve(byte[] EffectiveByte);

        protected void ReceivedMessage(byte[] report) {
            lock (sendLock) {
                Resolve(GetEffectiveByte(report));
            }
        }

        protected void CallOnReceived(Command command) {
            OnReceived?.Invoke(command);
        }

        /// <summary>
        /// 送出訊息並等待回覆; wait 為負數時只送出, 不等待
        /// </summary>
        public async Task<Command> SendMessageAsync(Message message, int wait = 0) {
            if (device == null) {
                throw new InvalidOperationException("No device is open.");
            }
            Command result = null;
            int timeout = WaitForCallBack(message.CMD, ref result);
            lock (sendLock) {
                SuccessResolve = false;
                stopwatch.Restart();
                foreach (byte[] packet in message.byteArray.Chunk(device.Name == null ? message.byteArray.Length : Variable.BleSetting.PayLoad)) {
                    device.Write(packet);
                }
            }
            if (wait < 0) {
                return null;
            }
            while (!SuccessResolve && stopwatch.ElapsedMilliseconds < timeout) {
                await Task.Delay(1);
            }
            return SuccessResolve ? command : result;
        }
    }
}
