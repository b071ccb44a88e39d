/*
 * Config rows giving the bait cap at each fishing level, with only the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 钓鱼等级：鱼饵上限
    /// </summary>
    public class FishLevelConfig : IConfig
    {
        public int Id { get; set; }

        public int BaitCount { get; set; }
    }

    public class FishLevelConfigCategory : ConfigCategory<FishLevelConfigCategory, FishLevelConfig>
    {
    }
}
