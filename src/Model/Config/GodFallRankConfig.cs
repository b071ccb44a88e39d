/*
 * Defines God Fall ranks by score threshold. GetConfig picks the rank with the highest threshold
 * not above a score, and IsMajorOneTeam says whether any row of a major rank is flagged OneTeam.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 神之陨落段位：积分达到 Score 即为此段（大段 RankMajor、小段 RankMinor），达到时可领 ReachIds/ReachNums；
    /// OneTeam 的大段每子轮次只用一支队伍战斗一场
    /// </summary>
    public class GodFallRankConfig : IConfig
    {
        public int Id { get; set; }

        public int RankMajor { get; set; }

        public int RankMinor { get; set; }

        public int Score { get; set; }

        public bool OneTeam { get; set; }

        /// <summary>
        /// The empty defaults keep reach rewards non-null for rows that set none.
        /// </summary>
        public int[] ReachIds { get; set; } = new int[0];

        public int[] ReachNums { get; set; } = new int[0];
    }

    public class GodFallRankConfigCategory : ConfigCategory<GodFallRankConfigCategory, GodFallRankConfig>
    {
        /// <summary>
        /// 积分所在的段位（积分不到最低段时为空）
        /// </summary>
        public GodFallRankConfig GetConfig(int score)
        {
            // Example: with thresholds 0, 100 and 300, a score of 250 gives the 100 row. On equal
            // Score the last row in Values order wins, because OrderBy keeps the original order
            // for ties.
            return this.Values.Where(c => c.Score <= score).OrderBy(c => c.Score).LastOrDefault();
        }

        public bool IsMajorOneTeam(int rankMajor)
        {
            return this.Values.Any(c => c.RankMajor == rankMajor && c.OneTeam);
        }
    }
}
