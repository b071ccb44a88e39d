/*
 * Sums Power over a team snapshot's SlotInfos. It accepts either the whole snapshot holding a
 * "team" entry or the team data itself, and returns 0 when there is no slot list.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 队伍快照（GetTeamDb 的结果或其中的 team）
    /// </summary>
    public static class TeamDbExtension
    {
        /// <summary>
        /// 快照里各上阵单位的战力之和
        /// </summary>
        public static long GetTempTeamPower(this DData self)
        {
            List<DData> slotInfos = (self.QueryData("team") ?? self).QueryDataList("SlotInfos");
            long power = 0;
            if (slotInfos != null)
            {
                foreach (DData slot in slotInfos)
                {
                    // For example, slots with power 100 and 250 give 350.
                    power += slot.QueryLong("Power");
                }
            }
            return power;
        }
    }
}
