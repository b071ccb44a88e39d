/*
 * Sorts lists by a computed ulong key and packs several fields into one such key.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 按 ulong 排序值排序；排序值可由几段位拼成（高位优先）
    /// </summary>
    public static class SortExtension
    {
        /// <summary>
        /// 按排序值排序，默认从大到小
        /// </summary>
        public static void SortQ<T>(this List<T> self, Func<T, ulong> sortValue, bool ascending = false)
        {
            // Keys are computed once per item, then Array.Sort reorders the items alongside them;
            // descending order comes from reversing the ascending result.
            T[] items = self.ToArray();
            ulong[] keys = new ulong[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                keys[i] = sortValue(items[i]);
            }
            Array.Sort(keys, items);
            if (!ascending)
            {
                Array.Reverse(items);
            }
            self.Clear();
            self.AddRange(items);
        }

        /// <summary>
        /// 把 value 写入从第 start 位起的 len 位；reverse 时写入其反值（这一段小的排在前）
        /// </summary>
        public static void SetSortValueBits(ref this ulong self, int start, int len, long value, bool reverse = false)
        {
            ulong bits = len >= 64 ? ulong.MaxValue : (1UL << len) - 1;
            ulong mask = bits << start;
            // Example: start 8, len 8, value 3 writes 0x0300 into bits 8 to 15. With reverse, it
            // writes 3 XOR 0xFF, giving 0xFC00, so smaller values sort higher in descending order.
            // Bits outside the mask are kept.
            self = (self & ~mask) | ((((ulong)value ^ (reverse ? bits : 0)) << start) & mask);
        }
    }
}
