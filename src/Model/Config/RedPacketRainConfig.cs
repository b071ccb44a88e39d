/*
 * Red packet rain rows grouped by Type for weighted draws. EndInit puts rows into buckets by Type
 * in ascending Id order. GetConfigs and GetWeight read the same bucket, so a weight at index i
 * belongs to the row at index i.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 红包雨的红包：同一类型（Type）的红包按权重抽取，Items 为奖励（物品 id 与数量成对，第一对为红包内容）
    /// </summary>
    public class RedPacketRainConfig : IConfig
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public int Weight { get; set; }

        public int[] Items { get; set; }

        /// <summary>
        /// Needs at least one (id, amount) pair. A null Items or one with fewer than two entries
        /// gives null.
        /// </summary>
        public BonusInfo GetFirstBonus() => this.Items?.Length >= 2 ? BonusInfo.Build(this.Items[0], this.Items[1]) : null;
    }

    public class RedPacketRainConfigCategory : ConfigCategory<RedPacketRainConfigCategory, RedPacketRainConfig>
    {
        private readonly Dictionary<int, List<RedPacketRainConfig>> m_Types = new Dictionary<int, List<RedPacketRainConfig>>();

        protected override void EndInit()
        {
            this.m_Types.Clear();
            // Ordering by Id first fixes each bucket's order no matter how Values enumerates.
            foreach (RedPacketRainConfig config in this.Values.OrderBy(c => c.Id))
            {
                if (!this.m_Types.TryGetValue(config.Type, out List<RedPacketRainConfig> list))
                {
                    this.m_Types[config.Type] = list = new List<RedPacketRainConfig>();
                }
                list.Add(config);
            }
        }

        /// <summary>
        /// Returns the cached list itself, or null for an unknown type.
        /// </summary>
        public List<RedPacketRainConfig> GetConfigs(int type) => this.m_Types.TryGetValue(type, out List<RedPacketRainConfig> list) ? list : null;

        /// <summary>
        /// 与 GetConfigs(type) 同序的权重
        /// </summary>
        public List<int> GetWeight(int type) => this.GetConfigs(type)?.Select(c => c.Weight).ToList() ?? new List<int>();
    }
}
