using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Stubs;
using WBP_Office.Class;
using WBP_Office.Enum;
using WBP_Office.SendMessage;

// 沒有血壓計可接: 以 stubs/ 的替身代替, WBP_Office 依 VendorID/ProductID 找到它
MonitorStandIn monitor = new MonitorStandIn();
string key = args.Length > 0 ? args[0] : "";
WBP_Office.WBP_Office office = new WBP_Office.WBP_Office(key);

DeviceID_and_Info device = (DeviceID_and_Info)(await office.SendMessageAsync(ToCommand.deviceIDRead())).Data;
Console.WriteLine($"Device ID {device.ID}, {device.ConnectType}, {device.Mea_times} measurements");

await office.SendMessageAsync(ToCommand.userIDWrite("PATIENT-0042"));
UserInfo user = (UserInfo)(await office.SendMessageAsync(ToCommand.userInfoRead())).Data;
Console.WriteLine($"User {user.UserID}, firmware {user.FMVersion} of {user.FMDate:yyyy-MM-dd}, memory {user.MaxMemory}, battery {user.BatteryVoltage} V, protocol {user.ProtocolID}");

await office.SendMessageAsync(ToCommand.timeWrite(DateTime.Now));
Console.WriteLine($"Clock {(await office.SendMessageAsync(ToCommand.timeRead())).Data}");

Setting_BPM setting = new Setting_BPM { AUS_HI_infPressure = 180, HI_infPressure = 200, RestTime = 60, IntervalTime = 60, AutoMeasureNumber = 3, SW_CBP = true };
await office.SendMessageAsync(ToCommand.settingWrite_BPM(setting));
Console.WriteLine($"Settings read back equal: {setting.Equals((await office.SendMessageAsync(ToCommand.settingRead_BPM())).Data)}");

TaskCompletionSource measured = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
office.OnReceived += x => {
    if (x.Data is Remote_Measurement_Status status) {
        Console.WriteLine($"Remote status {status.Status}, {status.Measurement_Number}/{status.Measurement_Total}");
    }
    if (x.Data is MData_Measurement result) {
        Console.WriteLine($"Remote result {result.Systole}/{result.DiaStole} mmHg, pulse {result.Hr}");
        // TrySetResult does not throw if another result arrives while the handler is still
        // subscribed.
        measured.TrySetResult();
    }
};
await office.SendMessageAsync(ToCommand.StartRemoteMeasurement(DataFormat.Full_CBP_raw_data));
// WaitAsync throws a TimeoutException if no result arrives within five seconds.
await measured.Task.WaitAsync(TimeSpan.FromSeconds(5));
Console.WriteLine($"Remote stop: CMD 0x{(await office.SendMessageAsync(ToCommand.StopRemoteMeasurement())).CMD:X2}");

foreach (MData data in (List<MData>)(await office.SendMessageAsync(ToCommand.dataReadAll())).Data) {
    Console.WriteLine($"Reading {data.Index}: {data.Time:yyyy-MM-dd HH:mm} {data.Systole}/{data.DiaStole} mmHg, pulse {data.Hr}, Afib {data.Afib}, codes [{string.Join(", ", data.Code)}]");
}

Data waveform = (Data)(await office.SendMessageAsync(ToCommand.dataRead(1, DataFormat.Full_CBP_raw_data))).Data;
Console.WriteLine($"Reading 1 waveform: CBP [{string.Join(", ", waveform.CBPData)}], mean CBP [{string.Join(", ", waveform.CalCBP)}]");

Console.WriteLine($"Unlock key: CMD 0x{(await office.SendMessageAsync(ToCommand.devicDecrypt(key))).CMD:X2} (refused)");
Console.WriteLine($"Clear: CMD 0x{(await office.SendMessageAsync(ToCommand.dataClear())).CMD:X2}, {monitor.Readings.Count} readings left");
