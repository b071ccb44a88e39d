/*
 * Holds per-hero summon weights that step up with the player's summon count. When loading ends,
 * EndInit puts every hero that has a non-positive weight in any row into an exclusion set, and
 * records the highest Count threshold. GetDrawWeights then takes, for one summon type and quality,
 * each hero's row with the highest threshold not above the current count.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 召唤中单个英雄的权重：召唤次数达到 Count 后取该行的 Prop；Prop 为 0 的英雄不进召唤与魂石池
    /// </summary>
    public class DrawUnitPropConfig : IConfig
    {
        public int Id { get; set; }
        public int Unit { get; set; }
        public int Quality { get; set; }
        public DrawType DrawType { get; set; }
        public int Count { get; set; }
        public int Prop { get; set; }
    }

    public class DrawUnitPropConfigCategory : ConfigCategory<DrawUnitPropConfigCategory, DrawUnitPropConfig>
    {
        private readonly HashSet<int> m_Exclude = new HashSet<int>();

        public int MaxDrawCount { get; private set; }

        protected override void EndInit()
        {
            this.m_Exclude.Clear();
            this.MaxDrawCount = 0;
            foreach (DrawUnitPropConfig config in this.Values)
            {
                // A hero goes into the set if any one of its rows is zero or negative, even when
                // its other rows give it weight.
                if (config.Prop <= 0)
                {
                    this.m_Exclude.Add(config.Unit);
                }
                if (config.Count > this.MaxDrawCount)
                {
                    this.MaxDrawCount = config.Count;
                }
            }
        }

        /// <summary>
        /// Returns the field itself, so a caller that changes the set changes it for every later
        /// caller.
        /// </summary>
        public HashSet<int> GetExclude() => this.m_Exclude;

        /// <summary>
        /// 该召唤类型下某品质各英雄的权重（英雄 id → 权重），取 Count 不超过召唤次数的最高一档
        /// </summary>
        public Dictionary<int, int> GetDrawWeights(int drawCount, int quality, DrawType drawType)
        {
            Dictionary<int, int> weights = new Dictionary<int, int>();
            Dictionary<int, int> counts = new Dictionary<int, int>();
            foreach (DrawUnitPropConfig config in this.Values)
            {
                if (config.DrawType != drawType || config.Quality != quality || config.Count > drawCount)
                {
                    continue;
                }
                // Example: one hero has rows at Count 0 (Prop 5) and Count 30 (Prop 8). With
                // drawCount 40 it ends with weight 8; with drawCount 20 the Count 30 row is
                // skipped and 5 stays. On equal counts the later row wins.
                if (!counts.TryGetValue(config.Unit, out int count) || config.Count >= count)
                {
                    counts[config.Unit] = config.Count;
                    weights[config.Unit] = config.Prop;
                }
            }
            return weights;
        }
    }
}
