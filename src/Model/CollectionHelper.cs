/*
 * Dictionary helpers for counting and for lookup with a default; BonusInfos sums item amounts
 * through AddValue.
 */
using System.Collections.Generic;

namespace ETModel
{
    public static class CollectionHelper
    {
        /// <summary>
        /// 计数加 value（没有的键从 0 起）
        /// </summary>
        public static void AddValue<K>(this Dictionary<K, int> dict, K key, int value = 1)
        {
            // A missing key leaves old at 0, so the first add stores value; e.g. adding 3 then 2
            // gives 5.
            dict.TryGetValue(key, out int old);
            dict[key] = old + value;
        }

        /// <summary>
        /// 键对应的值，没有时为默认值
        /// </summary>
        public static V GetValue<K, V>(this Dictionary<K, V> dict, K key)
        {
            return dict.TryGetValue(key, out V value) ? value : default;
        }
    }
}
