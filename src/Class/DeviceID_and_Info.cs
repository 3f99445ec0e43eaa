/*
 * Holds a decoded deviceIDRead reply; ErrorCount starts as five zeroed counters that
 * ReceiveMessage fills.
 */
using WBP_Office.Enum;
namespace WBP_Office.Class {
    public class DeviceID_and_Info {
        public string ID { get; set; }
        public ConnectType ConnectType { get; set; }
        public int Mea_times { get; set; }
        public int[] ErrorCount { get; set; } = new int[5];
    }
}
