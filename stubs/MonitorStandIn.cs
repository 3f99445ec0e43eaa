// 血壓計本身的替身 (裝置無法取得, 不重建): 把寫入的 byte 收成完整的 frame, 以記憶體中的原始 byte 回覆.
// 記憶體依 src/ReceiveMessage.cs 的讀法排列, 呼叫端可直接設定.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Connection;

namespace Stubs {
    public class MonitorStandIn : ConnectedDevice {
        /// <summary>
        /// 每筆: 15 byte 紀錄, 後接 CBP 波形 (CBP words, 0x15 0xFE 0x0A 0x0D, mean CBP words)
        /// </summary>
        public List<byte[]> Readings = new List<byte[]>();
        /// <summary>
        /// UserID(30), 韌體版本(3), 韌體日期(年 月 日), 記憶容量(2), 功能 bits, 電池(x10), 協定(2), 心律不整顯示
        /// </summary>
        public byte[] UserInfo = new byte[30].Concat(Encoding.ASCII.GetBytes("1.0")).Concat(new byte[] { 24, 5, 20, 0x00, 0xFA, 0x07, 58, 10, 2, 1 }).ToArray();
        public byte[] SettingBPM = { 0x00, 0xB4, 0x00, 0x00, 0x00, 0xC8, 0x00, 0x00, 0x00, 0x00, 0x3C, 0x00, 0x3C, 0x03 };
        public byte Function = 0x23;
        /// <summary>
        /// 0, ID(6), 連線方式, 0, 量測次數(3), 5 個錯誤次數(各 3)
        /// </summary>
        public byte[] DeviceID = new byte[] { 0x00, 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E, 0x42, 0x00, 0x00, 0x00, 0x02 }.Concat(new byte[15]).ToArray();
        /// <summary>
        /// 年(-2000) 月 日 時 分 秒
        /// </summary>
        public byte[] Clock;
        public byte[] BluetoothName;
        public byte AverageFlag;
        /// <summary>
        /// 下一次遠端量測取得的 15 byte 紀錄
        /// </summary>
        public byte[] NextReading;

        private readonly List<byte> received = new List<byte>();

        /// <summary>
        /// USB 連線的血壓計
        /// </summary>
        public MonitorStandIn() : this(null) {
            VendorID = 0x04D9;
            ProductID = 0xB554;
        }

        /// <summary>
        /// 以 name 廣播的 BLE 血壓計
        /// </summary>
        public MonitorStandIn(string name) {
            Name = name;
            DateTime now = DateTime.Now;
            Clock = new byte[] { (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
            BluetoothName = Encoding.ASCII.GetBytes((name ?? "BP Monitor").PadRight(17, '\0')[..17]);
            Readings.Add(Record(1, 121, 79, 68, now.AddDays(-1), 0x00, 93, 110, 300, 112, 38).Concat(new byte[] { 0x00, 0x64, 0x00, 0x78, 0x15, 0xFE, 0x0A, 0x0D, 0x00, 0x6E }).ToArray());
            Readings.Add(Record(1, 135, 88, 91, now.AddHours(-2), 0x01, 104, 120, 320, 126, 41));
            NextReading = Record(1, 118, 76, 72, now, 0x02, 90, 105, 290, 110, 36);
            Present.Add(this);
        }

        /// <summary>
        /// 組一筆 15 byte 紀錄; flags: bit3 電量低, bit2 Anti-Artifact, bit1 手動量測, bit0 Afib
        /// </summary>
        public static byte[] Record(byte Condition, byte Systole, byte DiaStole, byte Hr, DateTime Time, byte flags, byte MAP, int mean_CBP_data, int PVR_length, byte CSBP, byte CPP) {
            int year = Time.Year - 2000;
            return new byte[] { Condition, Systole, DiaStole, Hr,
                (byte)((year & 0x0F) << 4 | Time.Month), (byte)(Time.Day << 3 | Time.Hour >> 2),
                (byte)((Time.Hour & 0x03) << 6 | Time.Minute), (byte)(year >> 4 << 6 | flags),
                MAP, (byte)(mean_CBP_data >> 8), (byte)mean_CBP_data, (byte)(PVR_length >> 8), (byte)PVR_length, CSBP, CPP };
        }

        public override void Write(byte[] bytes) {
            received.AddRange(bytes);
            while (received.Count >= 4 && received.Count >= received[2] * 256 + received[3] + 4) {
                byte[] frame = received.Take(received[2] * 256 + received[3] + 4).ToArray();
                received.RemoveRange(0, frame.Length);
                Answer(frame[4], frame[5..^2]);
            }
        }

        private void Answer(byte CMD, byte[] data) {
            switch (CMD) {
                case 0x00:
                    Send(CMD, new byte[] { 0x00, (byte)(Readings.Count >> 8), (byte)Readings.Count, AverageFlag, 0x00, 0x00, 0x00 }.Concat(Readings.SelectMany(x => x.Take(15))));
                    break;
                case 0x01:
                    int index = data[0] * 256 + data[1];
                    if (index < 1 || index > Readings.Count) {
                        Nack(CMD);
                    }
                    else {
                        Send(CMD, Readings[index - 1].Skip(15).Prepend(data[2]));
                    }
                    break;
                case 0x03:
                    Readings.Clear();
                    Send(CMD);
                    break;
                case 0x04:
                    Send(CMD);
                    break;
                case 0x05:
                    Send(CMD, UserInfo);
                    break;
                case 0x06:
                    Array.Copy(data, UserInfo, 30);
                    Send(CMD);
                    break;
                case 0x07:
                    Send(CMD, SettingBPM);
                    break;
                case 0x08:
                    Array.Copy(data, SettingBPM, SettingBPM.Length);
                    Send(CMD);
                    break;
                case 0x0B:
                    Send(CMD, DeviceID);
                    break;
                case 0x0C:
                    Send(CMD, Clock.Prepend((byte)0x00));
                    break;
                case 0x0D:
                    Clock = data[..6];
                    Send(CMD);
                    break;
                case 0x10:
                    Send(CMD, Function);
                    break;
                case 0x13:
                    Send(CMD, BluetoothName);
                    break;
                case 0x21:
                    Nack(CMD);// 解鎖碼一律拒絕
                    break;
                case 0x25:
                    Send(CMD, data[0]);
                    Task.Run(async () => {
                        await Task.Delay(50);
                        Send(0x27, 0x02, 1, 1, 0x00, 0x00, 0x00, 0x00);
                        Readings.Add(NextReading);
                        Send(0x28, new byte[] { 0x00, (byte)(Readings.Count >> 8), (byte)Readings.Count, 0x00, 0x01, AverageFlag, 0x00 }.Concat(NextReading));
                    });
                    break;
            }
        }

        private void Nack(byte CMD) {
            Send(CMD, 0x91);
        }

        private void Send(byte CMD, params byte[] data) {
            Send(CMD, (IEnumerable<byte>)data);
        }

        /// <summary>
        /// [0x4D, 0x42, 長度, CMD, data, checksum]
        /// </summary>
        public static byte[] Frame(byte CMD, IEnumerable<byte> data) {
            List<byte> frame = new List<byte> { 0x4D, 0x42, 0x00, 0x00, CMD };
            frame.AddRange(data);
            frame[2] = (byte)((frame.Count - 2) >> 8);
            frame[3] = (byte)(frame.Count - 2);
            int checksum = frame.Sum(x => x);
            frame.AddRange(new byte[] { (byte)(checksum / 256), (byte)(checksum % 256) });
            return frame.ToArray();
        }

        /// <summary>
        /// 一個 frame 切成 input report 送出
        /// </summary>
        private void Send(byte CMD, IEnumerable<byte> data) {
            foreach (byte[] chunk in Frame(CMD, data).Chunk(Name == null ? 62 : 20)) {
                byte[] report = new byte[Name == null ? 64 : chunk.Length + 2];
                report[1] = (byte)chunk.Length;
                chunk.CopyTo(report, 2);
                Report(report);
            }
        }
    }
}
