/*
 * Gathers shared constants for the device link: header byte, BLE name, service and characteristic
 * identifiers, package length, and USB baud rate, VID and PID.
 */
using UsbHid;

namespace WBP_Office
{
    public class Variable
    {
        internal const byte Header = 0x4D;
        public const string BLEName = "WatchBP Office";
        internal const string BLE_Collection = "65520";
        internal const string BLE_Characteristics_Listen = "65521";
        internal const string BLE_Characteristics_Write = "65522";
        internal const int BLE_PackageLength = 20;
        public static USB.baudRate BaudRate => USB.baudRate.baudRate115200;
        /// <summary>
        /// Every Command reads its Device from here.
        /// </summary>
        public static byte Device => 0x42;
        public static uint VID => 0x4D9;
        public static uint PID => 0xB554;
    }
}
