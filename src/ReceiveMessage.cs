/*
 * Decodes one complete reply frame into a Connection.Class.Command whose CMD is the byte at index
 * 4 and whose Data holds a value typed by command: record lists, Data, UserInfo, settings,
 * DeviceID_and_Info, DateTime, strings or enum values. WBP_Office.Resolve calls it only after
 * reassembling a frame whose size matches its length field and whose checksum passes. Multi-byte
 * numbers are read high byte first, text fields are fixed-width and NUL padded, and record
 * timestamps are bit-packed into four bytes with the year stored as an offset from 2000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using WBP_Office.Enum;
using Connection;
using Connection.Class;

using WBP_Office.Class;
using System.Linq;

namespace WBP_Office {
    public class ReceiveMessage {
        /// <summary>
        /// Indexes are read directly, so an array shorter than the chosen layout throws
        /// IndexOutOfRangeException; a command byte with no matching case returns a Command with
        /// only CMD set.
        /// </summary>
        public static Connection.Class.Command Resolve(byte[] message) {
            Connection.Class.Command result = new Connection.Class.Command {
                CMD = message[4]
            };

            #region first resolve
            // An 8-byte frame is four header bytes, the command, one data byte and the checksum;
            // when that data byte is NACK the CMD is replaced before the switch, so the reply is
            // matched as NACK rather than as the requested command.
            if (message[5] == (byte)Enum.Command.NACK && message.Length == 8) {//收到"NACK"設定 CMD = 0x91
                result.CMD = (byte)Enum.Command.NACK;
            }
            #endregion

            switch ((Enum.Command)result.CMD) {
                case Enum.Command.dataReadALL: {
                        // Bytes 6 and 7 form a big-endian count through a hex string: 0x01, 0x2C
                        // gives "012C", which is 300.
                        int count = Convert.ToInt32(message[6].ToString("X2") + message[7].ToString("X2"), 16);
                        List<MData> mDatas = new List<MData>(count);
                        // These arrays are reused for every record; each pass overwrites all of
                        // their bits.
                        BitArray startBit = new BitArray(6);
                        BitArray monthBit = new BitArray(4);
                        BitArray dayBit = new BitArray(5);
                        BitArray hourBit = new BitArray(5);
                        BitArray minuteBit = new BitArray(6);

                        // Records start at byte 12 and take 15 bytes each; the loop stops after
                        // count records or before a record that would run past the array, so a
                        // short frame yields fewer records and a count of 0 yields an empty list.
                        for (int i = 12; i < 15 * count + 12 && i + 15 <= message.Length; i += 15) {
                            // Record bytes 4–7 become bits 0–31, least significant bit of each
                            // byte first: byte i+4 gives bits 0–7, i+5 bits 8–15, i+6 bits 16–23
                            // and i+7 bits 24–31.
                            BitArray Bits = new BitArray(new byte[] { message[i + 4], message[i + 5], message[i + 6], message[i + 7] });
                            // The year offset is the top two bits of byte i+7 followed by the high
                            // nibble of byte i+4; every field is filled with its highest source
                            // bit at index 0, and BitArrayToNumeral turns each array into the
                            // number.
                            startBit[0] = Bits[31];//2000+startBit
                            startBit[1] = Bits[30];//2000+startBit
                            startBit[2] = Bits[7];
                            startBit[3] = Bits[6];
                            startBit[4] = Bits[5];
                            startBit[5] = Bits[4];
                            // Month is the low nibble of byte i+4.
                            for (int j = 0; j < 4; j++) {//month
                                monthBit[j] = Bits[3 - j];
                            }
                            // Day is the top five bits of byte i+5.
                            for (int j = 0; j < 5; j++) {// day
                                dayBit[j] = Bits[15 - j];
                            }
                            // Hour is the low three bits of byte i+5, then the top two bits of
                            // byte i+6.
                            for (int j = 0; j < 3; j++) {//hour
                                hourBit[j] = Bits[10 - j];
                            }
                            hourBit[3] = Bits[23];
                            hourBit[4] = Bits[22];
                            // Minute is the low six bits of byte i+6; the remaining low nibble of
                            // byte i+7 holds the flags read below.
                            for (int j = 0; j < 6; j++) {//minute
                                minuteBit[j] = Bits[21 - j];
                            }

                            int year = 2000 + Connection.GlobalFunction.BitArrayToNumeral(startBit);
                            int month = Connection.GlobalFunction.BitArrayToNumeral(monthBit);
                            int day = Connection.GlobalFunction.BitArrayToNumeral(dayBit);
                            int hour = Connection.GlobalFunction.BitArrayToNumeral(hourBit);
                            int minute = Connection.GlobalFunction.BitArrayToNumeral(minuteBit);
                            DateTime dateTime;
                            // Month 0 marks a record without a timestamp and maps to tick 0
                            // (0001-01-01, UTC); any other values go to the DateTime constructor,
                            // which throws ArgumentOutOfRangeException for values such as day 0 or
                            // hour 24.
                            if (month == 0) {
                                dateTime = new DateTime(0L, DateTimeKind.Utc);
                            }
                            else {
                                dateTime = new DateTime(year, month, day, hour, minute, 0);
                            }

                            // Index counts from 1: i = 12 gives 1, i = 27 gives 2.
                            // AverageCalculationWhenMeasurement comes from header byte 8 and is
                            // the same for every record in the frame.
                            mDatas.Add(new MData {
                                Index = (i - 12) / 15 + 1,
                                Condition = message[i],
                                Systole = message[i + 1],
                                DiaStole = message[i + 2],
                                Hr = message[i + 3],
                                Time = dateTime,
                                LowBattery = Bits[27],
                                Anti_Artifact = Bits[26],
                                Start_of_a_manual_measurement = Bits[25],
                                Afib = Bits[24],//0x01= 心房顫動, 0x00= normal HR 
                                MAP = message[i + 8],
                                mean_CBP_data = message[i + 9] * 256 + message[i + 10],
                                PVR_length = message[i + 11] * 256 + message[i + 12],
                                CSBP = message[i + 13],
                                CPP = message[i + 14],
                                AverageCalculationWhenMeasurement = message[8] == 1
                            });
                        }
                        result.Data = mDatas;
                        break;
                    }
                case Enum.Command.dataRead: {

                        // The format is echoed at byte 5, just before the data.
                        Data tempData = new Data { Format = (DataFormat)message[5] };

                        // A four-byte separator splits two blocks of 16-bit values; if it is not
                        // found (-1), both lists stay empty.
                        int endIndex = GlobalFunction.SearchArrayByArray(message, new byte[] { 0x15, 0xFE, 0x0A, 0x0D });
                        if (endIndex != -1) {
                            // Values start at byte 6, two bytes each, high byte first, and stop at
                            // the separator.
                            for (int i = 6; i < endIndex; i += 2) {//CBP_data
                                tempData.CBPData.Add(message[i] * 256 + message[i + 1]);
                            }

                            // Reading resumes after the separator's four bytes and stops before
                            // the two checksum bytes.
                            for (int i = endIndex + 4; i < message.Length - 2; i += 2) {//mean_CBP data
                                tempData.CalCBP.Add(message[i] * 256 + message[i + 1]);
                            }
                        }

                        result.Data = tempData;
                        break;
                    }
                case Enum.Command.userInfoRead: {
                        UserInfo tempData = new UserInfo();
                        StringBuilder tempStr = new StringBuilder(30);

                        // Bytes 5–34 become characters, one per byte; NULs turn into spaces and
                        // trailing spaces are trimmed, so the zero padding written by userIDWrite
                        // disappears, along with any trailing spaces of the ID itself.
                        for (int i = 5; i < 5 + 30; i++) {
                            tempStr.Append((char)message[i]);
                        }

                        tempData.UserID = tempStr.ToString().Replace('\0', ' ').TrimEnd();

                        tempStr.Clear();
                        // The version is the three bytes 35–37.
                        for (int i = 5 + 30; i < 5 + 33; i++) {
                            tempStr.Append((char)message[i]);
                        }
                        tempData.FMVersion = tempStr.ToString().Replace('\0', ' ').TrimEnd();

                        // Byte 39 is the month, so 0 means no date and maps to
                        // DateTimeOffset.MinValue; otherwise the year is 2000 plus byte 38 and the
                        // day is byte 40.
                        if (message[39] == 0) {// test with wachBP office
                            tempData.FMDate = DateTimeOffset.MinValue;
                        }
                        else {
                            tempData.FMDate = new DateTime(2000 + message[38], message[39], message[40]);
                        }

                        // Capacity is big-endian in bytes 41–42.
                        tempData.MaxMemory = message[41] * 256 + message[42];

                        // Bits 2, 1 and 0 of byte 43 (bit 0 being the least significant) give the
                        // three feature flags.
                        BitArray tempBA = new BitArray(new byte[] { message[43] });
                        tempData.CBP = tempBA[2];
                        tempData.Afib = tempBA[1];
                        tempData.IHB = tempBA[0];

                        // The voltage is stored in tenths: 42 gives 4.2.
                        tempData.BatteryVoltage = message[44] / 10f;
                        // The two decimal digits of byte 45 become the first two parts and byte 46
                        // the third: 12 and 3 give "V1.2.3", and 5 is formatted "05", giving
                        // "V0.5.x".
                        tempData.ProtocolID = string.Format("V{0}.{1}.{2}", message[45].ToString("00")[0], message[45].ToString("00")[1], message[46]);
                        tempData.arrhythmiaDisplay = (arrhythmiaDisplay)message[47];
                        result.Data = tempData;
                        break;
                    }
                case Enum.Command.settingRead_BPM: {
                        // The layout mirrors settingWrite_BPM: 16-bit values are high byte first,
                        // and bytes 7–8 and 12–13 are skipped.
                        Setting_BPM tempData = new Setting_BPM {
                            AUS_HI_infPressure = message[5] * 256 + message[6],
                            HI_infPressure = message[9] * 256 + message[10],
                            SoftSWSET1 = message[11],
                            RestTime = message[14] * 256 + message[15],
                            IntervalTime = message[16] * 256 + message[17],
                            AutoMeasureNumber = message[18]
                        };

                        result.Data = tempData;
                        break;
                    }
                case Enum.Command.deviceIDRead: {
                        DeviceID_and_Info tempData = new DeviceID_and_Info();
                        StringBuilder tempStr = new StringBuilder(12);

                        // The six bytes 6–11 become 12 hex digits, two per byte with zero padding,
                        // then upper case: 0x0A gives "0A".
                        for (int i = 6; i < 6 + 6; i++) {
                            tempStr.Append(Convert.ToString(message[i], 16).PadLeft(2, '0'));
                        }
                        tempData.ID = tempStr.ToString().ToUpper();

                        tempData.ConnectType = (ConnectType)message[12];
                        // A 24-bit big-endian count from bytes 14–16: 0x01 0x00 0x00 gives 65536.
                        tempData.Mea_times = message[14] * 65536 + message[15] * 256 + message[16];
                        for (int i = 0; i < 5; i++) {
                            // Each of the five counters sits in a three-byte slot starting at byte
                            // 18, and only the first two bytes are read: 18–19, 21–22, 24–25,
                            // 27–28, 30–31.
                            tempData.ErrorCount[i] = message[18 + i * 3] * 256 + message[19 + i * 3];
                        }

                        result.Data = tempData;

                        break;
                    }
                case Enum.Command.timeRead: {
                        DateTime dateTime;
                        // A NACK at byte 5 maps to tick 0 UTC; an 8-byte NACK frame already had
                        // its CMD replaced above and does not reach this case.
                        if (message[5] == (byte)Enum.Command.NACK) {
                            dateTime = new DateTime(0L, DateTimeKind.Utc);
                        }
                        else {
                            // The year is an offset from 2000, followed by month, day, hour,
                            // minute and second; out-of-range values make the constructor throw.
                            dateTime = new DateTime(2000 + message[6], message[7], message[8], message[9], message[10], message[11]);
                        }

                        result.Data = dateTime;
                        break;
                    }
                case Enum.Command.settingRead_BPM_Function: {
                        Setting_BPM_Function tempData = new Setting_BPM_Function {
                            Func_Set1 = message[5]
                        };

                        result.Data = tempData;
                        break;
                    }
                case Enum.Command.bluetoothnameRead: {
                        StringBuilder str = new StringBuilder(17);

                        // The name is the 17 bytes 5–21; NULs become spaces and trailing spaces
                        // are trimmed.
                        for (int i = 5; i < 5 + 17; i++) {
                            str.Append((char)message[i]);
                        }
                        result.Data = str.ToString().Replace('\0', ' ').TrimEnd();

                        break;
                    }
                case Enum.Command.deviceDecrypt: {
                        // An 8-byte frame carries its result at byte 5, and a longer frame carries
                        // it at byte 12.
                        if (message.Length == 8) {//NG
                            result.Data = (Decrypt)message[5];
                        }
                        else {
                            result.Data = (Decrypt)message[12];
                        }
                        break;
                    }
                case Enum.Command.StartRemoteMeasurement: {
                        result.Data = (DataFormat)message[5];
                        break;
                    }
                case Enum.Command.RemoteStatus: {
                        // Countdown and total time are 16-bit values, high byte first.
                        Remote_Measurement_Status result_Status = new Remote_Measurement_Status {
                            Status = (Status)message[5],
                            Measurement_Number = message[6],
                            Measurement_Total = message[7],
                            Countdown = message[8] * 256 + message[9],
                            TotalMeasurementTime = message[10] * 256 + message[11]
                        };
                        result.Data = result_Status;

                        break;
                    }
                case Enum.Command.MeasurementResults: {
                        // The record layout matches dataReadALL; bytes 6–7 hold the history count,
                        // and bytes 8–9 hold the current count as a big-endian value.
                        int count = Convert.ToInt32(message[6].ToString("X2") + message[7].ToString("X2"), 16);
                        int index = 1;
                        int Current_Measurement_Times = message[8] * 256 + message[9];


                        BitArray startBit = new BitArray(6);
                        BitArray monthBit = new BitArray(4);
                        BitArray dayBit = new BitArray(5);
                        BitArray hourBit = new BitArray(5);
                        BitArray minuteBit = new BitArray(6);
                        // index is fixed at 1, so the loop runs once with k = 12 and decodes one
                        // record; there is no length check, so the frame must hold at least 27
                        // bytes.
                        for (int k = 12; k < 15 * index + 12; k += 15) {
                            BitArray Bits = new BitArray(new byte[] { message[k + 4], message[k + 5], message[k + 6], message[k + 7] });
                            startBit[0] = Bits[31];//2000+startBit
                            startBit[1] = Bits[30];//2000+startBit
                            startBit[2] = Bits[7];
                            startBit[3] = Bits[6];
                            startBit[4] = Bits[5];
                            startBit[5] = Bits[4];
                            for (int j = 0; j < 4; j++) {//month
                                monthBit[j] = Bits[3 - j];
                            }
                            for (int j = 0; j < 5; j++) {// day
                                dayBit[j] = Bits[15 - j];
                            }
                            for (int j = 0; j < 3; j++) {//hour
                                hourBit[j] = Bits[10 - j];
                            }
                            hourBit[3] = Bits[23];
                            hourBit[4] = Bits[22];
                            for (int j = 0; j < 6; j++) {//minute
                                minuteBit[j] = Bits[21 - j];
                            }

                            int year = 2000 + GlobalFunction.BitArrayToNumeral(startBit);
                            int month = GlobalFunction.BitArrayToNumeral(monthBit);
                            int day = GlobalFunction.BitArrayToNumeral(dayBit);
                            int hour = GlobalFunction.BitArrayToNumeral(hourBit);
                            int minute = GlobalFunction.BitArrayToNumeral(minuteBit);
                            DateTime dateTime;
                            if (month == 0) {
                                dateTime = new DateTime(0L, DateTimeKind.Utc);
                            }
                            else {
                                dateTime = new DateTime(year, month, day, hour, minute, 0);
                            }
                            // Index is (12 - 12) / 15 = 0 here; the average flag comes from byte
                            // 10 rather than byte 8.
                            MData_Measurement mData = new MData_Measurement {
                                Index = (k - 12) / 15,
                                Condition = message[k],
                                Systole = message[k + 1],
                                DiaStole = message[k + 2],
                                Hr = message[k + 3],
                                Time = dateTime,
                                LowBattery = Bits[27],
                                Anti_Artifact = Bits[26],
                                Start_of_a_manual_measurement = Bits[25],
                                Afib = Bits[24],//0x01= 心房顫動, 0x00= normal HR 
                                MAP = message[k + 8],
                                mean_CBP_data = message[k + 9] * 256 + message[k + 10],
                                PVR_length = message[k + 11] * 256 + message[k + 12],
                                CSBP = message[k + 13],
                                CPP = message[k + 14],
                                History_Measurement_Times = count,
                                Current_Measurement_Times = Current_Measurement_Times,
                                AverageCalculationWhenMeasurement = message[10] == 1
                            };
                            // Data is overwritten on each pass, so it ends with the last decoded
                            // record.
                            result.Data = mData;
                        }
                        break;
                    }
            }
            // A command with no case keeps CMD from byte 4, and Data is not assigned.
            return result;
        }
    }
}
