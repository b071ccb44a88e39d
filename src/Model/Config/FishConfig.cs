/*
 * Config rows for fish, each granting a fixed-point value of one attribute key; base lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 鱼：拥有时给 AttrValue 的 Attr
    /// </summary>
    public class FishConfig : IConfig
    {
        public int Id { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class FishConfigCategory : ConfigCategory<FishConfigCategory, FishConfig>
    {
    }
}
