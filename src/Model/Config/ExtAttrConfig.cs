/*
 * Maps an extended attribute key to the row that says which base attribute it applies and for
 * which sub key. EndInit builds a key index after loading, so GetConfig is a single dictionary
 * lookup.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 扩展属性：某主属性只对带某子键（种族、职业、排、召唤...）的单位生效
    /// </summary>
    public class ExtAttrConfig : IConfig
    {
        public int Id { get; set; }
        public string Key;
        public string AttrKey;
        public int SubKey;
    }

    public class ExtAttrConfigCategory : ConfigCategory<ExtAttrConfigCategory, ExtAttrConfig>
    {
        private readonly Dictionary<string, ExtAttrConfig> m_ByKey = new Dictionary<string, ExtAttrConfig>();

        protected override void EndInit()
        {
            this.m_ByKey.Clear();
            foreach (ExtAttrConfig config in this.Values)
            {
                // If a Key repeats, the last row keeps it.
                this.m_ByKey[config.Key] = config;
            }
        }

        public ExtAttrConfig GetConfig(string key)
        {
            // A null key returns null before the dictionary is touched, since a dictionary does
            // not accept null keys.
            return key != null && this.m_ByKey.TryGetValue(key, out ExtAttrConfig config) ? config : null;
        }
    }
}
