/*
 * Player attribute rows keyed by an attribute string, with a category that indexes rows by Key
 * after load. IsExploreAttrib and IsPlayerAttr both go through GetConfig, so they return false
 * until EndInit has filled the map.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 玩家属性（ProfitData 里的加成）；Explore 属性改变前后要结算探索
    /// </summary>
    public class PlayerAttrConfig : IConfig
    {
        public int Id { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// 数值属性（否则为万分比）
        /// </summary>
        public bool IsValue { get; set; }

        public bool Explore { get; set; }

        /// <summary>
        /// Unknown or null attributes count as not explore.
        /// </summary>
        public static bool IsExploreAttrib(string attr) => PlayerAttrConfigCategory.Instance.GetConfig(attr)?.Explore ?? false;
    }

    public class PlayerAttrConfigCategory : ConfigCategory<PlayerAttrConfigCategory, PlayerAttrConfig>
    {
        private readonly Dictionary<string, PlayerAttrConfig> m_ByAttr = new Dictionary<string, PlayerAttrConfig>();

        /// <summary>
        /// Checking for null first avoids the exception Dictionary throws on a null key.
        /// </summary>
        public PlayerAttrConfig GetConfig(string attr) => attr != null && this.m_ByAttr.TryGetValue(attr, out PlayerAttrConfig config) ? config : null;

        public bool IsPlayerAttr(string attr) => this.GetConfig(attr) != null;

        protected override void EndInit()
        {
            this.m_ByAttr.Clear();
            // Rows with a null Key are skipped, and a duplicated Key keeps the last row.
            foreach (PlayerAttrConfig config in this.Values.Where(c => c.Key != null))
            {
                this.m_ByAttr[config.Key] = config;
            }
        }
    }
}
