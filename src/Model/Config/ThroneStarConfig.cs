/*
 * Maps a throne's quality and star to its skill level and slot count; both lookups scan every row.
 */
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

        /// <summary>
        /// 可放的单位数
        /// </summary>
        public int MaxSlot;
    }

    public class ThroneStarConfigCategory : ConfigCategory<ThroneStarConfigCategory, ThroneStarConfig>
    {
        public ThroneStarConfig GetConfig(int quality, int star)
        {
            // The first row matching both values is returned; null when no row does.
            foreach (ThroneStarConfig config in this.Values)
            {
                if (config.Quality == quality && config.Star == star)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// 该品质神座最多可放的单位数
        /// </summary>
        public int GetMaxSlot(int quality)
        {
            // Starting at 0 means a quality with no rows, or with no positive MaxSlot, gives 0.
            int max = 0;
            foreach (ThroneStarConfig config in this.Values)
            {
                if (config.Quality == quality && config.MaxSlot > max)
                {
                    max = config.MaxSlot;
                }
            }
            return max;
        }
    }
}
