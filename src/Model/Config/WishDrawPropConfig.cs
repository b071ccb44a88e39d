/*
 * Groups prize rows into pools per (ThemeId, Wish) at EndInit, with each pool ordered by Index.
 * GetPool returns the wish's own pool or falls back to the shared one. The per-row thresholds,
 * guards and flags are kept as data for the draw logic to read.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 心愿抽卡的奖池：按主题与心愿英雄（Wish 为 0 是各心愿共用的奖池）分组，按 Index 排序；Index 0 是心愿英雄
    /// </summary>
    public class WishDrawPropConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int Wish { get; set; }

        public int Index { get; set; }

        public int ItemId { get; set; }

        public int Num { get; set; }

        public int Weight { get; set; }

        /// <summary>
        /// 距上次抽中不足这么多抽时权重按比例降低
        /// </summary>
        public int Threshold { get; set; }

        /// <summary>
        /// 英雄：总抽数超过它而距上次抽中不足它时不出
        /// </summary>
        public int HeroThreshold { get; set; }

        /// <summary>
        /// 首次必出：总抽数到此仍未抽中时必出
        /// </summary>
        public int ItemFirstGuardTimes { get; set; }

        /// <summary>
        /// ItemId 是宝箱，抽中时开出一项
        /// </summary>
        public bool IsRandom { get; set; }

        public bool IsBroadcast { get; set; }

        /// <summary>
        /// 十连保底的候选
        /// </summary>
        public bool IsTenGuard { get; set; }
    }

    public class WishDrawPropConfigCategory : ConfigCategory<WishDrawPropConfigCategory, WishDrawPropConfig>
    {
        private Dictionary<(int, int), List<WishDrawPropConfig>> m_Pools;

        protected override void EndInit()
        {
            // Sorting before grouping keeps each group's rows in Index order, because GroupBy
            // keeps source order within a group. For example, rows with Index 2, 0 and 1 for the
            // same theme and wish end up ordered 0, 1, 2.
            this.m_Pools = this.Values.OrderBy(c => c.Index).GroupBy(c => (c.ThemeId, c.Wish)).ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>
        /// 心愿的奖池，没有时为共用奖池（心愿 commonWish）
        /// </summary>
        public List<WishDrawPropConfig> GetPool(int themeId, int wish, int commonWish = 0)
        {
            // Returns null when neither the wish pool nor the commonWish pool exists for the
            // theme.
            return this.m_Pools.GetValueOrDefault((themeId, wish)) ?? this.m_Pools.GetValueOrDefault((themeId, commonWish));
        }
    }
}
