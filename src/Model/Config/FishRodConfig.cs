/*
 * Config rows for rod levels, each granting a fixed-point value of one attribute key; base lookup
 * only.
 */
namespace ETModel
{
    /// <summary>
    /// 鱼竿等级（Id）：升到该级给 AttrValue 的 Attr
    /// </summary>
    public class FishRodConfig : IConfig
    {
        public int Id { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class FishRodConfigCategory : ConfigCategory<FishRodConfigCategory, FishRodConfig>
    {
    }
}
