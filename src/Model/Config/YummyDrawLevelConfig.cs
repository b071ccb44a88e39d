/*
 * Keys board levels by (ThemeId, Level) at EndInit. Each row holds two per-roll rewards, the
 * Foods, FoodProps, FoodLower and FoodUpper arrays, and level rewards in Items, which
 * BonusInfo.BuildList turns into entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 美味骰子棋盘的等级（每走完一圈升一级）：每次投掷的两项奖励、食物格的食物与数量区间、等级奖励格的奖励
    /// </summary>
    public class YummyDrawLevelConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int Level { get; set; }

        public int Item1 { get; set; }

        public int Num1 { get; set; }

        public int Item2 { get; set; }

        public int Num2 { get; set; }

        public int[] Foods { get; set; }

        public int[] FoodProps { get; set; }

        public int[] FoodLower { get; set; }

        public int[] FoodUpper { get; set; }

        /// <summary>
        /// 等级奖励：物品 id 与数量成对
        /// </summary>
        public int[] Items { get; set; }

        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items);
    }

    public class YummyDrawLevelConfigCategory : ConfigCategory<YummyDrawLevelConfigCategory, YummyDrawLevelConfig>
    {
        private Dictionary<(int, int), YummyDrawLevelConfig> m_Levels;

        protected override void EndInit()
        {
            // Duplicate (ThemeId, Level) pairs make ToDictionary throw while loading.
            this.m_Levels = this.Values.ToDictionary(c => (c.ThemeId, c.Level));
        }

        /// <summary>
        /// Returns null for a level with no row.
        /// </summary>
        public YummyDrawLevelConfig GetConfig(int themeId, int level) => this.m_Levels.GetValueOrDefault((themeId, level));

        /// <summary>
        /// Counts rows for the theme by scanning all rows rather than the dictionary; with one row
        /// per level, this equals the number of levels in the theme.
        /// </summary>
        public int GetGroupCount(int themeId) => this.Values.Count(c => c.ThemeId == themeId);
    }
}
