/*
 * Chooses opponent weights for win and lose streaks from the row whose id is the largest not above
 * the streak length.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 神之陨落连胜/连败时匹配对手的权重：[低分对手, 高分对手]，按场数取 Id 不超过它的最后一行
    /// </summary>
    public class GodFallStreakConfig : IConfig
    {
        public int Id { get; set; }

        public int[] WinWeight { get; set; }

        public int[] LoseWeight { get; set; }
    }

    public class GodFallStreakConfigCategory : ConfigCategory<GodFallStreakConfigCategory, GodFallStreakConfig>
    {
        public int[] GetWinWeight(int streak) => this.GetRow(streak).WinWeight;

        public int[] GetLoseWeight(int streak) => this.GetRow(streak).LoseWeight;

        /// <summary>
        /// Example: with ids 1, 3 and 5, a streak of 4 picks row 3; a streak below every id leaves
        /// nothing, and Last throws.
        /// </summary>
        private GodFallStreakConfig GetRow(int streak) => this.Values.Where(c => c.Id <= streak).OrderBy(c => c.Id).Last();
    }
}
