/*
 * Builds and remembers cache key strings of the form prefix_id, e.g. prefix "rank" with id 3 gives
 * "rank_3".
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一组按编号区分的缓存键：前缀_编号，生成过的键会被复用
    /// </summary>
    public class CacheKeyMap
    {
        private readonly string m_Prefix;

        private readonly Dictionary<int, string> m_Keys = new Dictionary<int, string>();

        public CacheKeyMap(string prefix)
        {
            this.m_Prefix = prefix;
        }

        public string Get(int id)
        {
            if (!this.m_Keys.TryGetValue(id, out string key))
            {
                // Each id's string is built once and the same instance is returned afterwards; the
                // map only grows.
                this.m_Keys[id] = key = $"{this.m_Prefix}_{id}";
            }
            return key;
        }
    }
}
