/*
 * Scans every player held in memory. It returns Guid-only records for players whose MaxPower falls
 * inside the inclusive [min, max] range, leaving out the caller's own guid.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 在本区玩家中查找
    /// </summary>
    public static class PlayerComponentZoneSystem
    {
        /// <summary>
        /// 本区战力在 [min, max] 之间的其他角色
        /// </summary>
        public static async ETTask<List<RankRecord>> QueryZonePlayersByPower(this PlayerComponent self, long min, long max, string guid)
        {
            List<RankRecord> records = new List<RankRecord>();
            foreach (Player player in self.Players.Values)
            {
                if (player.Guid != guid && player.MaxPower >= min && player.MaxPower <= max)
                {
                    records.Add(new RankRecord { Guid = player.Guid });
                }
            }
            // An empty list means no match. The order follows the order of the Players values.
            return records;
        }
    }
}
