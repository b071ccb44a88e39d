using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题抽奖的奖池：同一奖池（主题 id 或抽奖道具）的各项按 Id 排序，权重与之对应
    /// </summary>
    public class ThemeDrawPropConfig : IConfig
    {
        public int Id { get; set; }

        public int Pool { get; set; }

        public int ItemId { get; set; }

        public int Num { get; set; }

        public int Weight { get; set; }

        /// <summary>
        /// 抽中时发跑马灯
        /// </summary>
        public bool IsBroadcast { get; set; }
    }

    public class ThemeDrawPropConfigCategory : ConfigCategory<ThemeDrawPropConfigCategory, ThemeDrawPropConfig>
    {
        private Dictionary<int, List<ThemeDrawPropConfig>> m_Pools;

        private Dictionary<int, int[]> m_Weights;

        protected override void EndInit()
        {
            this.m_Pools = this.Values.OrderBy(c => c.Id).GroupBy(c => c.Pool).ToDictionary(g => g.Key, g => g.ToList());
            this.m_Weights = this.m_Pools.ToDictionary(p => p.Key, p => p.Value.Select(c => c.Weight).ToArray());
        }

        public List<ThemeDrawPropConfig> GetConfigs(int pool) => this.m_Pools.GetValueOrDefault(pool);

        public int[] GetWeights(int pool) => this.m_Weights.GetValueOrDefault(pool);
    }
}
