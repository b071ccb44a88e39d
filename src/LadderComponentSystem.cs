/*
 * Saves the in-memory ladder ranks to a Redis hash and loads them back, using rank positions as
 * 1-based keys.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class LadderComponentSystem
    {
        /// <summary>
        /// 卸下天梯：名次存入 Redis（HASH_KEY：{名次: guid}），内存清空
        /// </summary>
        public static async ETTask Unload(LadderComponent self)
        {
            for (int i = 0; i < self.Ranks.Count; i++)
            {
                // Position i is stored under key i + 1, so the top rank is field "1"; each write
                // is awaited in turn.
                await Redis.COMMON.SetHashAsync(self.HASH_KEY, (i + 1).ToString(), self.Ranks[i]);
            }
            self.Ranks.Clear();
        }

        /// <summary>
        /// 从 Redis 读回天梯名次
        /// </summary>
        public static async ETTask Init(LadderComponent self)
        {
            Dictionary<string, string> ranks = await Redis.COMMON.GetHashAllAsync(self.HASH_KEY);
            self.Ranks.Clear();
            // Keys are sorted as numbers, so "10" comes after "9"; a non-numeric key makes
            // int.Parse throw.
            self.Ranks.AddRange(ranks.OrderBy(p => int.Parse(p.Key)).Select(p => p.Value));
        }
    }
}
