/*
 * Indexes board cells per theme at EndInit, using an outer dictionary by ThemeId and an inner one
 * by cell No. GetConfigs returns the whole inner board for a theme, or null when the theme has no
 * cells.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 美味骰子棋盘的格子（No 从 1 起）：Type 0 固定奖励，1 按等级的奖励（经过也给），2 随机食物，3 等级奖励；Weight 为骰子落到这一格的权重
    /// </summary>
    public class YummyDrawPropConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int No { get; set; }

        public int Type { get; set; }

        public int Weight { get; set; }

        public int[] Items { get; set; }

        public int[] Nums { get; set; }
    }

    public class YummyDrawPropConfigCategory : ConfigCategory<YummyDrawPropConfigCategory, YummyDrawPropConfig>
    {
        private Dictionary<int, Dictionary<int, YummyDrawPropConfig>> m_Boards;

        protected override void EndInit()
        {
            // Two cells with the same No in one theme make the inner ToDictionary throw.
            this.m_Boards = this.Values.GroupBy(c => c.ThemeId).ToDictionary(g => g.Key, g => g.ToDictionary(c => c.No));
        }

        public Dictionary<int, YummyDrawPropConfig> GetConfigs(int themeId) => this.m_Boards.GetValueOrDefault(themeId);
    }
}
