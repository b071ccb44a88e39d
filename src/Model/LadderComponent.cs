/*
 * Holds the ladder in memory as role guids in rank order, plus the two Redis hash keys for the
 * rank table and the defence teams.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 天梯：按名次排列的角色
    /// </summary>
    public class LadderComponent : SingleComponent<LadderComponent>
    {
        public readonly List<string> Ranks = new List<string>();

        /// <summary>
        /// Redis 里的天梯名次（{名次: guid}）与防守队伍
        /// </summary>
        public readonly string HASH_KEY = "ladder";

        /// <summary>
        /// Redis hash key for the ladder defence teams, kept apart from the rank hash in HASH_KEY.
        /// </summary>
        public readonly string TEAM_HASH_KEY = "ladder_team";
    }
}
