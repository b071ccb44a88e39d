/*
 * Plain row tying a global requirement threshold to an attribute and its value; the category is
 * only the base id lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 养成属性：全局条件记录达到 Value 时给全体单位的属性
    /// </summary>
    public class CollectValueAttrConfig : IConfig
    {
        public int Id { get; set; }

        public GlobalAttrRequire Require { get; set; }

        public int Value { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class CollectValueAttrConfigCategory : ConfigCategory<CollectValueAttrConfigCategory, CollectValueAttrConfig>
    {
    }
}
