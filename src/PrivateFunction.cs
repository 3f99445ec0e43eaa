/*
 * Computes and checks the two-byte frame checksum: the plain sum of the bytes, kept to 16 bits and
 * written high byte first.
 */
using System.Collections.Generic;
using System.Linq;

namespace WBP_Office {
    /// <summary>
    /// 自訂的功能函式
    /// </summary>
    internal class PrivateFunction {
        /// <summary>
        /// 取得Checksum(Byte array)
        /// </summary>
        internal static byte[] GetChecksum(byte[] _byte) {
            // Example: {0x4D,0xFF,0x00,0x04,0x25,0x01} sums to 374, giving {0x01,0x76}; the byte
            // casts keep the sum modulo 65536, matching ChecksumOK.
            int Checksum = _byte.Sum(x => x);
            return new byte[] { (byte)(Checksum / 256), (byte)(Checksum % 256) };
        }

        /// <summary>
        /// 取得Checksum(Byte list)
        /// </summary>
        internal static byte[] GetChecksum(List<byte> _byte) {
            int Checksum = _byte.Sum(x => x);
            return new byte[] { (byte)(Checksum / 256), (byte)(Checksum % 256) };
        }

        internal static bool ChecksumOK(List<byte> byteList) {
            int length = byteList.Count;
            if (length < 2) {
                return false;
            }

            // Sums every byte except the last two and compares the result with those two read high
            // byte first; fewer than two bytes returns false, and exactly two bytes passes only
            // for 0x00 0x00.
            byte[] temp = new byte[length - 2];
            byteList.CopyTo(0, temp, 0, length - 2);
            return temp.Sum(x => x) % 65536 == byteList[length - 2] * 256 + byteList[length - 1];
        }
    }
}
