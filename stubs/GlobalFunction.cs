// 代替廠商的 Connection 基礎函式庫 (無法取得): 只有 src/ 用到的成員, 依呼叫端寫成.
using System;
using System.Collections;

namespace Connection {
    public static class GlobalFunction {
        /// <summary>
        /// BitArray 轉數字, index 0 為最高位
        /// </summary>
        public static int BitArrayToNumeral(BitArray bits) {
            int result = 0;
            foreach (bool bit in bits) {
                result = result * 2 + (bit ? 1 : 0);
            }
            return result;
        }

        /// <summary>
        /// pattern 在 source 中第一次出現的 index, 沒有時為 -1
        /// </summary>
        public static int SearchArrayByArray(byte[] source, byte[] pattern) {
            return source.AsSpan().IndexOf(pattern);
        }
    }
}
