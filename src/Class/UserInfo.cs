/*
 * Holds device and user details: identifiers, firmware version and date, memory size, feature
 * flags, battery voltage, protocol and arrhythmia display mode.
 */
using System;
using WBP_Office.Enum;

namespace WBP_Office.Class
{
    public class UserInfo
    {
        public string UserID { get; set; }
        public string FMVersion { get; set; }
        public DateTimeOffset FMDate { get; set; }
        public int MaxMemory { get; set; }
        public bool CBP { get; set; }
        public bool Afib { get; set; }
        public bool IHB { get; set; }
        public float BatteryVoltage { get; set; }
        public string ProtocolID { get; set; }
        public arrhythmiaDisplay arrhythmiaDisplay { get; set; }
    }
}
