using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 星宿
    /// </summary>
    public class ZodiacConfig : IConfig
    {
        public int Id { get; set; }
        public int Group;
    }

    public class ZodiacConfigCategory : ConfigCategory<ZodiacConfigCategory, ZodiacConfig>
    {

    }
}
