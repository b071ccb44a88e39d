using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 王座星级对应的技能等级
    /// </summary>
    public class ThroneStarConfig : IConfig
    {
        public int Id { get; set; }
        public int Quality;
        public int Star;
        public int SkillLv;
    }

    public class ThroneStarConfigCategory : ConfigCategory<ThroneStarConfigCategory, ThroneStarConfig>
    {
        public ThroneStarConfig GetConfig(int quality, int star)
        {
            foreach (ThroneStarConfig config in this.Values)
            {
                if (config.Quality == quality && config.Star == star)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
