/*
 * Config rows for emblems, each with three attribute keys paired with fixed-point values; the
 * category adds no lookup beyond the base one.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 纹章：三条属性
    /// </summary>
    public class EmblemConfig : IConfig
    {
        public int Id { get; set; }
        public string Attr1;
        public Fix64 AttrValue1;
        public string Attr2;
        public Fix64 AttrValue2;
        public string Attr3;
        public Fix64 AttrValue3;
    }

    public class EmblemConfigCategory : ConfigCategory<EmblemConfigCategory, EmblemConfig>
    {
    }
}
