using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Connection;
using Connection.Class;
using Command = Connection.Class.Command;
using Stubs;
using WBP_Office.Class;
using WBP_Office.Enum;
using WBP_Office.SendMessage;
using Xunit;

namespace WBP_Office.Tests {
    /// <summary>
    /// WBP_Office 依 ID 開啟血壓計替身, 送出命令並讀回覆
    /// </summary>
    public class CommandTests {
        private readonly MonitorStandIn monitor;
        private readonly WBP_Office office;

        public CommandTests() {
            ConnectedDevice.Present.Clear();
            monitor = new MonitorStandIn();
            office = new WBP_Office("");
        }

        private Task<Command> Send(Message message) {
            return office.SendMessageAsync(message);
        }

        [Fact]
        public async Task ReadAllReadings() {
            // The date 2031-12-31 23:59 fills every packed field in Record. Year 31 puts 0xF
            // beside month 12 (0xFC), day and hour give 0xFD and 0xFB, and year 31 >> 4 = 1 lands
            // in the top bits of the flag byte, 0x4F. Flags 0x0F set all four flag bits.
            DateTime time = new DateTime(2031, 12, 31, 23, 59, 0);
            monitor.Readings = new List<byte[]> {
                MonitorStandIn.Record(1, 121, 79, 68, time, 0x0F, 93, 110, 300, 112, 38),
                MonitorStandIn.Record(1, 135, 88, 91, new DateTime(2024, 1, 2, 3, 4, 0), 0x00, 104, 120, 320, 126, 41),
            };
            // AverageFlag is written into the header of the read-all reply, not into any record,
            // yet the first reading is expected to report it.
            monitor.AverageFlag = 1;
            List<MData> datas = (List<MData>)(await Send(ToCommand.dataReadAll())).Data;
            Assert.Equal(new[] { 1, 2 }, datas.Select(x => x.Index));
            MData first = datas[0];
            // The expected CDIA of 74 is CSBP minus CPP, 112 − 38. The same relation gives −40 in
            // the next test, where CSBP reads as 0.
            Assert.Equal((time, 121, 79, 68, 93, 110, 300, 112, 38, 74), (first.Time.DateTime, first.Systole, first.DiaStole, first.Hr, first.MAP, first.mean_CBP_data, first.PVR_length, first.CSBP, first.CPP, first.CDIA));
            Assert.True(first.LowBattery && first.Anti_Artifact && first.Start_of_a_manual_measurement && first.Afib && first.AverageCalculationWhenMeasurement);
            Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 0), datas[1].Time.DateTime);
            Assert.False(datas[1].LowBattery || datas[1].Afib);
        }

        [Fact]
        public async Task ReadingsCarryTheirCodesAndMaskedValues() {
            DateTime time = new DateTime(2025, 6, 1, 8, 30, 0);
            monitor.Readings = new List<byte[]> {
                MonitorStandIn.Record(1, 120, 80, 70, time, 0x08, 90, 0xFFFF, 0xFFFF, 12, 40),
                MonitorStandIn.Record(2, 120, 80, 20, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(3, 70, 80, 250, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(3, 12, 80, 0, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(4, 120, 80, 30, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(5, 120, 80, 239, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(6, 120, 80, 70, time, 0, 90, 100, 300, 110, 40),
                MonitorStandIn.Record(7, 120, 80, 70, time, 0, 90, 100, 300, 110, 40),
            };
            List<MData> datas = (List<MData>)(await Send(ToCommand.dataReadAll())).Data;
            Assert.Equal(new[] { "4,ER 12", "5,LO", "ER F,HI", "ER 12", "7", "1", "3", "2" }, datas.Select(x => string.Join(",", x.Code)));
            Assert.Equal((true, 0, 0, 0, -40), (datas[0].CBP_Error, datas[0].mean_CBP_data, datas[0].PVR_length, datas[0].CSBP, datas[0].CDIA));
            // Only the first five readings are checked. The two with Condition 3 are expected to
            // read systole 0.
            Assert.Equal(new[] { 120, 120, 0, 0, 120 }, datas.Take(5).Select(x => x.Systole));
            // The Hr of the Condition 2 and Condition 3 readings (20, 250 and 0) is expected to
            // read as 0. The 30 and 239 of Conditions 4 and 5 pass through unchanged.
            Assert.Equal(new[] { 70, 0, 0, 0, 30, 239 }, datas.Take(6).Select(x => x.Hr));
            Assert.False(datas[1].CBP_Error);
        }

        [Fact]
        public async Task ReadOneWaveform() {
            // The first 15 record bytes are kept and the waveform tail is replaced. CBP words
            // 0x0102 = 258 and 0x0078 = 120 come before the separator 0x15 0xFE 0x0A 0x0D, and
            // mean words 0x006E = 110 and 0x0050 = 80 come after it.
            monitor.Readings[0] = monitor.Readings[0][..15].Concat(new byte[] { 0x01, 0x02, 0x00, 0x78, 0x15, 0xFE, 0x0A, 0x0D, 0x00, 0x6E, 0x00, 0x50 }).ToArray();
            Data data = (Data)(await Send(ToCommand.dataRead(1, DataFormat.Full_CBP_raw_data))).Data;
            Assert.Equal(DataFormat.Full_CBP_raw_data, data.Format);
            Assert.Equal(new[] { 258, 120 }, data.CBPData);
            Assert.Equal(new[] { 110, 80 }, data.CalCBP);
        }

        [Fact]
        public async Task ReadingThatIsNotStoredIsRefused() {
            Assert.Equal(0x91, (await Send(ToCommand.dataRead(monitor.Readings.Count + 1, DataFormat.Full_CBP_raw_data))).CMD);
        }

        [Fact]
        public async Task ClearTheMemory() {
            Assert.Equal(0x03, (await Send(ToCommand.dataClear())).CMD);
            // After the clear, the read-all header reports a count of 0 and no records follow,
            // which decodes as an empty list.
            Assert.Empty((List<MData>)(await Send(ToCommand.dataReadAll())).Data);
        }

        [Fact]
        public async Task WriteTheUserIDAndReadTheUserInfo() {
            string id = "ABCDEFGHIJabcdefghij0123456789+.@$-";
            Assert.Equal(0x06, (await Send(ToCommand.userIDWrite(id))).CMD);
            UserInfo info = (UserInfo)(await Send(ToCommand.userInfoRead())).Data;
            Assert.Equal(id[..30], info.UserID);
            Assert.Equal(("1.0", new DateTime(2024, 5, 20), 250, true, true, true, 5.8f, "V1.0.2", arrhythmiaDisplay.IHB),
                (info.FMVersion, info.FMDate.DateTime, info.MaxMemory, info.CBP, info.Afib, info.IHB, info.BatteryVoltage, info.ProtocolID, info.arrhythmiaDisplay));

            //協定版本一位數, 韌體月份為0, 在UTC以西的時區
            monitor.UserInfo[34] = 0;
            // Byte 34 is the firmware month and byte 40 the first protocol byte. A 9 there reads
            // as 0.9, where 10 read as 1.0.
            monitor.UserInfo[40] = 9;
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            // TZ changes the local zone only where .NET reads that variable, as on Linux, and
            // ClearCachedData makes TimeZoneInfo.Local pick up the change. The finally block
            // restores both so later tests run in the original zone.
            TimeZoneInfo.ClearCachedData();
            try {
                info = (UserInfo)(await Send(ToCommand.userInfoRead())).Data;
                Assert.Equal((DateTimeOffset.MinValue, "V0.9.2"), (info.FMDate, info.ProtocolID));
            }
            finally {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task WriteAndReadTheBPMSettings() {
            Setting_BPM setting = new Setting_BPM { AUS_HI_infPressure = 300, HI_infPressure = 200, RestTime = 120, IntervalTime = 90, AutoMeasureNumber = 5, SW_AUTO_hide = true, SW_Kpa = PressureUnit.Kpa };
            Assert.Equal(0x08, (await Send(ToCommand.settingWrite_BPM(setting))).CMD);
            // Only two switches are set, SW_AUTO_hide and SW_Kpa, and together they are expected
            // to give 0x81 in byte 6 of the stored settings block.
            Assert.Equal(0x81, monitor.SettingBPM[6]);
            Setting_BPM read = (Setting_BPM)(await Send(ToCommand.settingRead_BPM())).Data;
            Assert.True(read.Equals(setting) && read.SW_AUTO_hide && read.SW_Kpa == PressureUnit.Kpa && read.SW_AMPM == AMPM.o24);
            read.SW_AMPM = AMPM.o12;
            Assert.False(read.Equals(setting));
            Assert.False(setting.Equals(new Setting_BPM { AUS_HI_infPressure = 300, HI_infPressure = 200, RestTime = 120, IntervalTime = 90, AutoMeasureNumber = 4, SW_AUTO_hide = true, SW_Kpa = PressureUnit.Kpa }));
        }

        [Fact]
        public async Task ReadTheFunctionSettings() {
            monitor.Function = 0x81;
            Setting_BPM_Function read = (Setting_BPM_Function)(await Send(ToCommand.settingRead_BPM_Function())).Data;
            Assert.True(read.Fun_SEL_AFib && read.Fun_SEL_RS232 && read.Fun_SEL_AMPM == AMPM.o24);
            Assert.False(read.Fun_SEL_CBP_algo || read.Fun_SEL_CBP_CL || read.Fun_SEL_AutoTest || read.Fun_SEL_Bluetooth || read.Fun_SEL_UnitKpa);
            // Assert.Equal compares through Equals, so this also checks that the function settings
            // compare by value.
            Assert.Equal(new Setting_BPM_Function { Fun_SEL_AFib = true, Fun_SEL_RS232 = true }, read);
            Assert.NotEqual(new Setting_BPM_Function { Fun_SEL_AFib = true }, read);
        }

        [Fact]
        public async Task ReadTheDeviceIDAndCounters() {
            // Bytes 9 to 11 hold the measurement count, 0x01 0x00 0x00, which reads as 65536. The
            // first error counter spans bytes 12 to 14: 0x00 0x01 0x02 = 258. Byte 26 is the last
            // byte of the fifth counter, giving 7.
            monitor.DeviceID[9] = 0x01;
            monitor.DeviceID[10] = 0x00;
            monitor.DeviceID[11] = 0x00;
            monitor.DeviceID[13] = 0x01;
            monitor.DeviceID[14] = 0x02;
            monitor.DeviceID[26] = 0x07;
            DeviceID_and_Info info = (DeviceID_and_Info)(await Send(ToCommand.deviceIDRead())).Data;
            Assert.Equal(("001A2B3C4D5E", ConnectType.BothOfUSBAndBT, 65536), (info.ID, info.ConnectType, info.Mea_times));
            Assert.Equal(new[] { 258, 0, 0, 0, 7 }, info.ErrorCount);
        }

        [Fact]
        public async Task SetAndReadTheClock() {
            DateTime time = new DateTime(2030, 2, 3, 4, 5, 6);
            Assert.Equal(0x0D, (await Send(ToCommand.timeWrite(time))).CMD);
            Assert.Equal(time, (await Send(ToCommand.timeRead())).Data);
        }

        [Fact]
        public async Task ReadTheBluetoothName() {
            // The name is padded with NUL bytes to 17, and the padding is expected to be gone from
            // the string read back.
            monitor.BluetoothName = Encoding.ASCII.GetBytes("Ward 3 monitor".PadRight(17, '\0'));
            Assert.Equal("Ward 3 monitor", (await Send(ToCommand.bluetoothnameRead())).Data);
        }

        [Fact]
        public async Task UnlockKeyIsRefused() {
            Assert.Equal(0x91, (await Send(ToCommand.devicDecrypt("any key"))).CMD);
        }

        [Fact]
        public async Task RemoteMeasurement() {
            List<Command> pushed = new List<Command>();
            TaskCompletionSource done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            office.OnReceived += x => {
                // The reply to the start command also reaches OnReceived, so it is skipped. pushed
                // then holds the 0x27 status first and the 0x28 result second.
                if (x.CMD != 0x25) {
                    pushed.Add(x);
                }
                if (x.CMD == 0x28) {
                    done.SetResult();
                }
            };
            Assert.Equal(DataFormat.Low_resolution_CBP_data, (await Send(ToCommand.StartRemoteMeasurement(DataFormat.Low_resolution_CBP_data))).Data);
            await done.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Remote_Measurement_Status status = (Remote_Measurement_Status)pushed[0].Data;
            Assert.Equal((Status.Start_BP_measurement, 1, 1), (status.Status, status.Measurement_Number, status.Measurement_Total));
            MData_Measurement result = (MData_Measurement)pushed[1].Data;
            Assert.Equal((118, 76, 72, 3, 1, true), (result.Systole, result.DiaStole, result.Hr, result.History_Measurement_Times, result.Current_Measurement_Times, result.Start_of_a_manual_measurement));
            Assert.Equal(0x26, (await Send(ToCommand.StopRemoteMeasurement())).CMD);
        }

        [Fact]
        public async Task BluetoothDisconnect() {
            Assert.Equal(0x04, (await Send(ToCommand.bluetoothDisconnect())).CMD);
        }

        [Fact]
        public async Task OpenOverBLEByName() {
            ConnectedDevice.Present.Clear();
            MonitorStandIn ble = new MonitorStandIn(WBP_Office.BLEName);
            WBP_Office bleOffice = new WBP_Office("", true);
            Assert.Equal(0x06, (await bleOffice.SendMessageAsync(ToCommand.userIDWrite("BLE-USER-0001"))).CMD);
            // The user-info reply frame is 50 bytes (5 header, 43 data, 2 checksum), so over BLE
            // it arrives as reports of 20, 20 and 10 bytes that the office has to join.
            Assert.Equal("BLE-USER-0001", ((UserInfo)(await bleOffice.SendMessageAsync(ToCommand.userInfoRead())).Data).UserID);
            Assert.Equal(WBP_Office.BLEName, (await bleOffice.SendMessageAsync(ToCommand.bluetoothnameRead())).Data);
        }
    }
}
