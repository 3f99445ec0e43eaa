/*
 * Builds request frames for the device as Message objects that pair the command byte with the
 * frame bytes. Every frame starts with 0x4D 0xFF, followed by a two-byte big-endian length that
 * counts the bytes after those four, and then the command byte. Requests without parameters are
 * fixed seven-byte arrays with length 3; requests with parameters append the two-byte sum from
 * PrivateFunction.GetChecksum, so their length covers the command, the payload and the checksum.
 * Replies are decoded by ReceiveMessage.Resolve, which switches on the byte at the same position,
 * index 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Connection.Class;
using WBP_Office.Class;
using WBP_Office.Enum;

namespace WBP_Office.SendMessage {
    /// <summary>
    /// 組合藍芽Message
    /// </summary>
    public static class ToCommand {
        /// <summary>
        /// 停止遠端量測
        /// </summary>
        /// <returns></returns>
        public static Message StopRemoteMeasurement() {
            const byte CMD = 0x26;
            // A fixed frame: length 3 covers the command, the 0x01 byte and the precomputed final
            // byte, so GetChecksum is not called.
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x75 };
            return new Message(CMD, temp);

        }
        /// <summary>
        /// 開始遠端量測
        /// </summary>
        public static Message StartRemoteMeasurement(DataFormat dataFormat) {
            const byte CMD = 0x25;
            List<byte> result = new List<byte>(8);

            // Length 4 covers the command, the format byte and two checksum bytes; for example,
            // format 0x01 sums to 374, so the frame ends 0x01 0x76.
            result.AddRange(new byte[] { 0x4D, 0xFF, 0x00, 0x04, CMD, (byte)dataFormat });
            result.AddRange(PrivateFunction.GetChecksum(result.ToArray()));

            return new Message(CMD, result.ToArray());
        }
        /// <summary>
        /// 讀取藍芽名稱
        /// </summary>
        public static Message bluetoothnameRead() {
            const byte CMD = 0x13;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x62 };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 取得解密結果
        /// </summary>
        public static Message devicDecrypt(string key) {
            const byte CMD = 0x21;
            const byte LengthL = 0x23;
            const int Message_Length = 32;

            List<byte> temp = new List<byte>(40);
            temp.AddRange(new byte[] { 0x4D, 0xFF, 0x00, LengthL, CMD, });

            // The key is cut to 32 characters; each character is cast to a byte, which keeps only
            // its low 8 bits, and zeros pad it to exactly 32 bytes, so length 0x23 (command + 32 +
            // checksum) holds for any key. A null key throws NullReferenceException.
            key = key.Substring(0, Math.Min(Message_Length, key.Length));
            temp.AddRange(key.Select(x => (byte)x));
            for (int i = 0; i < Message_Length - key.Length; i++) {
                temp.Add(0x00);
            }
            temp.AddRange(PrivateFunction.GetChecksum(temp.ToArray()));
            return new Message(CMD, temp.ToArray());
        }

        /// <summary>
        /// 讀取全部的優照數量、年、月、日、時、分資訊
        /// </summary>
        public static Message dataReadAll() {
            const byte CMD = 0x00;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x4F };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 取得顯示控制2(*推薦功能)
        /// </summary>
        public static Message settingRead_BPM_Function() {
            const byte CMD = 0x10;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x5F };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 設定 年、月、日、時、分、秒
        /// </summary>
        public static Message timeWrite(DateTime dateTime) {
            const byte CMD = 0x0D;
            // Length 9 covers the command, six date fields and two checksum bytes.
            const byte LengthL = 0x09;
            List<byte> result = new List<byte>(14);

            result.AddRange(new byte[] { 0x4D, 0xFF, 0x00, LengthL, CMD });
            // The year is sent as an offset from 2000 in one byte: 2024 gives 24, and the cast
            // keeps only the low 8 bits.
            result.Add((byte)(dateTime.Year - 2000));
            result.Add((byte)dateTime.Month);
            result.Add((byte)dateTime.Day);
            result.Add((byte)dateTime.Hour);
            result.Add((byte)dateTime.Minute);
            result.Add((byte)dateTime.Second);
            result.AddRange(PrivateFunction.GetChecksum(result));
            return new Message(CMD, result.ToArray());
        }
        /// <summary>
        /// 讀取 年、月、日、時、分、秒
        /// </summary>
        public static Message timeRead() {
            const byte CMD = 0x0C;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x5B };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 讀取DeviceID
        /// </summary>
        public static Message deviceIDRead() {
            const byte CMD = 0x0B;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x5A };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 設定血壓設定
        /// </summary>
        public static Message settingWrite_BPM(Setting_BPM setting) {
            const byte CMD = 0x08;
            List<byte> result = new List<byte>(22);

            result.AddRange(new byte[] { 0x4D, 0xFF, 0x00, 0x12, CMD });  //設定開頭
            // This layout is what ReceiveMessage reads back for settingRead_BPM: 16-bit values go
            // high byte first, and bytes 7–8 and 12–13 are zero. The byte casts drop any bits
            // above 16 for pressures and times, and above 8 for AutoMeasureNumber.
            result.AddRange(new byte[] {    (byte)(setting.AUS_HI_infPressure  /256),  // 血壓設定參數 : AUS
                                            (byte)(setting.AUS_HI_infPressure  %256),
                                            0x00,                                   //HSQ
                                            0x00,
                                            (byte)(setting.HI_infPressure  /256),   // 血壓設定參數 : HI
                                            (byte)(setting.HI_infPressure  %256),
                                            setting.SoftSWSET1,
                                            0x00,
                                            0x00,
                                            (byte)(setting.RestTime  /256),
                                            (byte)(setting.RestTime  %256),
                                            (byte)(setting.IntervalTime  /256),
                                            (byte)(setting.IntervalTime  %256),
                                            (byte)setting.AutoMeasureNumber});
            // Zeros pad the list to 20 bytes (here one byte, at index 19), so that with the
            // checksum the frame has 22 bytes: length 0x12 (18) plus the four header bytes.
            result.AddRange(new byte[20 - result.Count]);
            result.AddRange(PrivateFunction.GetChecksum(result));
            return new Message(CMD, result.ToArray());
        }

        /// <summary>
        /// 讀取血壓設定
        /// </summary>
        public static Message settingRead_BPM() {
            const byte CMD = 0x07;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x56 };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 設定 30 bytes UserID
        /// </summary>
        /// <param name="ID">最多支援30個英文字母 ASCII code=A-Za-z0-9+.@$-_ </param>
        public static Message userIDWrite(string ID) {
            const byte CMD = 0x06;
            const byte LengthL = 0x21;
            const int Message_Length = 30;

            List<byte> result = new List<byte>(37);

            result.AddRange(new byte[] { 0x4D, 0xFF, 0x00, LengthL, CMD });

            // The ID is cut to 30 characters and ASCII-encoded, which replaces non-ASCII
            // characters with '?'; it is then zero-padded to 30, so length 0x21 = command + 30 +
            // checksum.
            ID = ID.Substring(0, Math.Min(Message_Length, ID.Length));
            result.AddRange(Encoding.ASCII.GetBytes(ID));
            result.AddRange(new byte[Message_Length - ID.Length]);
            result.AddRange(PrivateFunction.GetChecksum(result));
            return new Message(CMD, result.ToArray());
        }

        /// <summary>
        /// 讀取ID,機種別,日期,優照容量,其他資訊
        /// </summary>
        public static Message userInfoRead() {
            const byte CMD = 0x05;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x54 };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 關閉藍芽連線
        /// </summary>
        public static Message bluetoothDisconnect() {
            const byte CMD = 0x04;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x53 };
            return new Message(CMD, temp);
        }
            
        /// <summary>
        /// 刪除優照
        /// </summary>
        public static Message dataClear() {
            const byte CMD = 0x03;
            byte[] temp = { 0x4D, 0xFF, 0x00, 0x03, CMD, 0x01, 0x52 };
            return new Message(CMD, temp);
        }

        /// <summary>
        /// 依照指定Index讀取優照
        /// </summary>
        /// <param name="index">優照的編號</param>
        public static Message dataRead(int index, DataFormat format) {
            const byte CMD = 0x01;
            const byte LengthL = 0x06;

            List<byte> result = new List<byte>(10);

            result.AddRange(new byte[] { 0x4D, 0xFF, 0x00, LengthL, CMD });
            // The index is sent big-endian: 300 gives 0x01 0x2C, and values above 65535 keep only
            // their low 16 bits. Length 6 covers the command, two index bytes, the format and the
            // checksum.
            result.AddRange(new byte[] { (byte)(index / 256), (byte)(index % 256) });
            result.Add((byte)format);
            result.AddRange(PrivateFunction.GetChecksum(result.ToArray()));

            return new Message(CMD, result.ToArray());
        }
    }
}
