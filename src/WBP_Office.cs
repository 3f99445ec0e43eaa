/*
 * Device-specific Connection subclass that supplies link settings, per-command wait values, a
 * periodic deviceIDRead over BLE, and reassembly of incoming chunks into frames. GetEffectiveByte
 * strips each chunk to its payload; Resolve then appends it to messageReceiced, reads the frame
 * length once four header bytes are present, and when a whole checksum-valid frame is held, passes
 * it to ReceiveMessage.Resolve and CallOnReceived. messageLength and messageReceiced persist
 * between calls, and messageLength 0 means no frame is in progress; both are reset after a frame
 * is resolved, and bytes beyond a frame are fed back through ReceivedMessage.
 */
using Connection;
using Connection.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using WBP_Office.Class;

namespace WBP_Office {
    public class WBP_Office : Connection.Connection {
        #region 私有變數
        /// <summary>
        /// Replies start with Header then Device; requests built by ToCommand use 0xFF as their
        /// second byte instead.
        /// </summary>
        private const byte Header = 0x4D;
        private const byte Device = 0x42;
        public const string BLEName = "WatchBP Office";
        #endregion
        #region override WaitForCallback

        /// <summary>
        /// dataRead and userIDWrite get 5000. StopRemoteMeasurement gets 100 with Result preset to
        /// a Command carrying only its CMD, so a result exists without a decoded reply; every other
        /// command defers to the base.
        /// </summary>
        protected override int WaitForCallBack(byte Command, ref Command Result) {
            switch ((global::WBP_Office.Enum.Command)Command) {
                case global::WBP_Office.Enum.Command.dataRead://多多
                    return 5000;
                case global::WBP_Office.Enum.Command.userIDWrite:
                    return 5000;
                case global::WBP_Office.Enum.Command.StopRemoteMeasurement:
                    Result = new Connection.Class.Command { CMD = (byte)global::WBP_Office.Enum.Command.StopRemoteMeasurement };
                    return 100;
                default:
                    return base.WaitForCallBack(Command, ref Result);
            }
        }
        #endregion

        /// <summary>
        /// 初始化Variable
        /// </summary>
        private readonly Connection.Variable _Variable = new Connection.Variable(BaudRate: Connection.Enum.BaudRate.Speed_115200, ProductID: 0xB554, VendorID: 1241,
            BleSetting: new Connection.Variable.BLE_Information(Name: BLEName, Service: "65520", TX: "65521", RX: "65522", PayLoad: 20));

        /// <summary>
        /// Variable, 由此可取得連線設定值
        /// </summary>
        public override Connection.Variable Variable {
            get {
                return _Variable;
            }
        }

        public WBP_Office(string key) : base(key) {
        }

        public WBP_Office(string key, bool KeepConnection) : base(key, KeepConnection) {
        }

        #region BLE Init
        protected override void InitBLE() {
            // ConnectionKeep is assigned before base.InitBLE runs; TimeSpan.FromMinutes(1.4) is 84
            // seconds, and its action sends deviceIDRead.
            base.ConnectionKeep = new ConnectionKeep(TimeSpan.FromMinutes(1.4), async () => {
                await SendMessageAsync(global::WBP_Office.SendMessage.ToCommand.deviceIDRead(), -1);
            });
            base.InitBLE();
        }
        #endregion

        #region form parent
        public WBP_Office(string key, ConnectedDevice hidDevice) : base(key, hidDevice) {
        }

        protected override byte[] GetEffectiveByte(byte[] Bytes) {
            // Bytes[1] is the payload count and the payload starts at index 2: {0x00,0x03,a,b,c}
            // gives {a,b,c}. Array.Copy throws ArgumentException if fewer than Bytes[1] bytes
            // follow.
            byte[] data = new byte[Bytes[1]];
            Array.Copy(Bytes, 2, data, 0, Bytes[1]);
            return data;
        }

        protected override void Resolve(byte[] EffectiveByte) {
            #region resolve first messageInfo
            //messageInfo.length == 0: 
            //1. 新的訊息
            //2. 其他無關的訊息
            //trim EffectiveByte
            //px: 0x69 0x00 0x04 0x4D 0x00 0x01 0x9C 0x01 0x00 0x9F 0x5E
            //px: 0x4D 0x20 0x04 0x80 0x20 0x00 0x4D 0x00 0x01 0x9C 0x01 0x01 0xA0 0x5F
            if (messageLength == 0) {
                // Only when idle, this finds the first Header immediately followed by Device. A
                // Header with a different next byte resumes the search one byte later, and a
                // Header in the last position ends the search with -1, leaving the chunk
                // untrimmed.
                int index = 0;
                while (index != -1) {
                    index = Array.IndexOf(EffectiveByte, Header, index);
                    if (index != -1) {
                        if (EffectiveByte.Length >= index + 2) {
                            if (EffectiveByte[index + 1] == Device) {
                                break;
                            }
                            else {
                                index++;
                            }
                        }
                        else {
                            index = -1;//ignore
                        }
                    }
                }
                // Bytes before the frame start are dropped: {0x11,0x4D,0x42,…} gives index 1, so
                // the chunk then starts at 0x4D.
                if (index > 0) {
                    byte[] newEffectiveByte = new byte[EffectiveByte.Length - index];
                    Array.Copy(EffectiveByte, index, newEffectiveByte, 0, EffectiveByte.Length - index);
                    EffectiveByte = newEffectiveByte;
                }
            }

            #region add EffectiveByte to messageInfo
            //bleData == MF => MF
            //bleData == MF B[2] B[3] B[4] => MF B[2] B[3] B[4]
            if (messageLength == 0 && EffectiveByte[0] == Header)//第1碼
            {
                // When idle, a chunk starting with Header is kept only if its next byte is Device
                // or if it is that single byte. A header split across chunks survives this way,
                // and the next chunk, which starts with 0x42, is appended by the branch below
                // because the buffer is no longer empty.
                if (EffectiveByte.Length > 1) {
                    if (EffectiveByte[1] == Device)//第2碼
                    {
                        messageReceiced.AddRange(EffectiveByte);
                    }
                }
                else {
                    messageReceiced.AddRange(EffectiveByte);
                }
            }
            else if (messageReceiced.Count != 0) {//沒有MF的雜訊不加入
                messageReceiced.AddRange(EffectiveByte);
            }
            #endregion

            #region message length
            //messageInfo.length == 0 (MF規則) && messageInfo.Count >= 4 意即 B1, B2, B3, B4皆存在 && B1==MF && B2==Device => 設定訊息長度
            if (messageLength == 0 && messageReceiced.Count >= 4 && messageReceiced[0] == Header && messageReceiced[1] == Device) {
                // The length counts the bytes after the four header bytes, so a frame is complete
                // at messageLength + 4: 0x00 0x09 means 13 bytes.
                messageLength = messageReceiced[2] * 256 + messageReceiced[3];
            }
            #endregion
            #endregion

            #region Resolve
            //messageInfo.length != 0 有設定長度
            if (messageLength != 0) {
                // Both the exact size and the checksum must match before the frame is decoded.
                if (messageReceiced.Count == messageLength + 4 && PrivateFunction.ChecksumOK(messageReceiced))//條件符合, 表示訊息全部收到
                {
                    command = ReceiveMessage.Resolve(messageReceiced.ToArray());
                    base.CallOnReceived(command);

                    // Resetting state here lets the next chunk start a new frame.
                    messageReceiced.Clear();
                    messageLength = 0;
                    SuccessResolve = true;
                    stopwatch.Stop();
                }

                else//收到訊息的Data數量超過 messageInfo.length +4 , 可能有另外的指令一起在messageInfo中
                {
                    // Example: messageLength 9 expects 13 bytes; with 16 received, the first 13 go
                    // to temp and the last 3 to Otherdata.
                    if (messageReceiced.Count > messageLength + 4) {
                        byte[] temp = new byte[messageLength + 4];//長度トリミング

                        #region split and resolve
                        List<byte> Otherbyte = new List<byte>();
                        Array.Copy(messageReceiced.ToArray(), temp, messageLength + 4);
                        byte[] Otherdata = new byte[messageReceiced.Count - (messageLength + 4)];//切出來的byte
                        messageReceiced.CopyTo(messageLength + 4, Otherdata, 0, Otherdata.Length);

                        // The remainder is prefixed with 0x00 and its count, the layout
                        // GetEffectiveByte reads (count at index 1, data from 2); the cast keeps
                        // only the low 8 bits of the count.
                        Otherbyte.AddRange(new byte[] { 0x00, (byte)Otherdata.Length });
                        Otherbyte.AddRange(Otherdata);

                        //trim success messageInfo => resolve
                        if (PrivateFunction.ChecksumOK(new List<byte>(temp))) {
                            command = ReceiveMessage.Resolve(temp);
                            base.CallOnReceived(command);
                            messageReceiced.Clear();
                            messageLength = 0;
                            SuccessResolve = true;
                            stopwatch.Stop();
                        }
                        #endregion

                        #region analyze missing data
                        // The buffer and length are reset in both cases, so a leading frame that
                        // failed its checksum is discarded.
                        messageReceiced.Clear();
                        messageLength = 0;
                        // The remainder re-enters through ReceivedMessage only if a Header byte
                        // appears in it; otherwise it is dropped.
                        if (Otherbyte.IndexOf(Header) != -1)  //剩下的, 有MF, 表示新的指令
                        {
                            messageReceiced.Clear();
                            ReceivedMessage(Otherbyte.ToArray());
                        }
                        #endregion
                    }
                }
            }
            #endregion
        }
        #endregion
    }
}
