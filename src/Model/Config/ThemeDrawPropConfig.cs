/*
 * Draw-pool rows grouped by pool. The category exposes a pool's rows and weights as parallel
 * sequences.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题抽奖的奖池（主题分表的行）：Group 为奖池（主题 id 或抽奖道具），组内按 No 排序，Weight 为权重
    /// </summary>
    public class ThemeDrawPropConfig : ThemeConfig
    {
        public int ItemId { get; set; }

        public int Num { get; set; }

        public int Weight { get; set; }

        /// <summary>
        /// 抽中时发跑马灯
        /// </summary>
        public bool IsBroadcast { get; set; }
    }

    public class ThemeDrawPropConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemeDrawPropConfig);

        public new List<ThemeDrawPropConfig> GetConfigs(int pool) => base.GetConfigs(pool).Values.Cast<ThemeDrawPropConfig>().ToList();

        /// <summary>
        /// Weights follow GetConfigs(pool) order, so weight i belongs to row i; an unknown pool
        /// gives an empty array.
        /// </summary>
        public int[] GetWeights(int pool) => this.GetConfigs(pool).Select(c => c.Weight).ToArray();
    }
}
