/*
 * Defines attribute rows looked up by string Key, and GetFullConfig falls back to
 * ExtAttrConfigCategory so an extended attribute resolves to the definition of its main attribute.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 属性定义：是否为数值（否则为百分比），所属属性类别
    /// </summary>
    public class AttrConfig : IConfig
    {
        public int Id { get; set; }
        public string Key;
        public bool IsValue;
        public int BindAttr;

        /// <summary>
        /// 召唤物只接受带召唤子键的这些类别属性
        /// </summary>
        public static List<int> SummonBindAttrs => CommonConfig.SummonBindAttrs;

        public static List<int> SummonExtAttrs => CommonConfig.SummonExtAttrs;
    }

    public class AttrConfigCategory : ConfigCategory<AttrConfigCategory, AttrConfig>
    {
        /// <summary>
        /// Linear scan returning the first row whose Key equals the given key, or null when none
        /// does.
        /// </summary>
        public AttrConfig GetConfig(string key)
        {
            foreach (AttrConfig config in this.Values)
            {
                if (config.Key == key)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// 属性定义，扩展属性取其主属性的定义；第二项表示是否为扩展属性
        /// </summary>
        public (AttrConfig, bool) GetFullConfig(string key)
        {
            AttrConfig config = this.GetConfig(key);
            if (config != null)
            {
                return (config, false);
            }
            ExtAttrConfig ext = ExtAttrConfigCategory.Instance.GetConfig(key);
            // A key unknown to both tables gives (null, false), while a known extended key whose
            // AttrKey has no row here gives (null, true).
            return ext == null ? (null, false) : (this.GetConfig(ext.AttrKey), true);
        }
    }
}
