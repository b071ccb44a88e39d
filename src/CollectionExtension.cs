/*
 * Loop helpers. One runs an action on each item and returns quietly for a null sequence. The other
 * walks a dictionary and stops as soon as the callback returns true.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static class CollectionExtension
    {
        public static void Foreach<T>(this IEnumerable<T> self, Action<T> action)
        {
            if (self == null)
            {
                return;
            }
            foreach (T item in self)
            {
                action(item);
            }
        }

        /// <summary>
        /// 依次处理各项，回调返回 true 时停止
        /// </summary>
        public static void Foreach<K, V>(this Dictionary<K, V> self, Func<K, V, bool> func)
        {
            // This overload has no null check, and the order follows the dictionary's own
            // enumeration.
            foreach (KeyValuePair<K, V> pair in self)
            {
                if (func(pair.Key, pair.Value))
                {
                    break;
                }
            }
        }
    }
}
