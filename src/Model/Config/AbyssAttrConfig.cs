/*
 * Config row for one abyss bonus: an attribute Key and a fixed-point Value per layer.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 深渊加成：属性键与每层加成值（Id 为加成号，职业加成在 100 之后）
    /// </summary>
    public class AbyssAttrConfig : IConfig
    {
        public int Id { get; set; }
        public string Key;
        public Fix64 Value;
    }

    /// <summary>
    /// Category type that provides lookup over AbyssAttrConfig rows.
    /// </summary>
    public class AbyssAttrConfigCategory : ConfigCategory<AbyssAttrConfigCategory, AbyssAttrConfig>
    {
    }
}
