/*
 * Names each command by its one-byte code, with read and write pairs for settings, time and
 * identifiers. NACK has the same value, 0x91, as Decrypt.NACK.
 */
namespace WBP_Office.Enum
{
    public enum Command : byte
    {
        dataReadALL = 0x00,
        dataRead = 0x01,
        dataClear = 0x03,
        bluetoothDisconnect = 0x04,
        userInfoRead = 0x05,
        userIDWrite = 0x06,
        settingRead_BPM = 0x07,
        settingWrite_BPM = 0x08,
        deviceIDWrite = 0x0A,
        deviceIDRead = 0x0B,
        timeRead = 0x0C,
        timeWrite = 0x0D,
        settingRead_BPM_Function = 0x10,
        settingWrite_BPM_Function = 0x11,
        bluetoothnameWrite = 0x12,
        bluetoothnameRead = 0x13,
        deviceDecrypt = 0x21,
        StartRemoteMeasurement = 0x25,
        StopRemoteMeasurement = 0x26,
        RemoteStatus = 0x27,
        MeasurementResults = 0x28,
        NACK = 0x91,
    }
}
