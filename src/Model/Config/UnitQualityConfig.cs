/*
 * Lists the qualities each unit can reach, each with a factor and a level cap, and answers quality
 * and level queries for one unit by filtering all rows by UnitId. Ordering uses
 * QualityExtension.GetQualityNo rather than the raw Quality value. GetMaxQuality compares raw
 * values and starts from the unit's base quality in UnitConfigCategory.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位品质档：单位可达的品质
    /// </summary>
    public class UnitQualityConfig : IConfig
    {
        public int Id { get; set; }
        public int UnitId;
        public int Quality;
        public Fix64 Factor;

        /// <summary>
        /// 该品质的等级上限
        /// </summary>
        public int MaxLevel;
    }

    public class UnitQualityConfigCategory : ConfigCategory<UnitQualityConfigCategory, UnitQualityConfig>
    {
        public int GetMaxQuality(int unitId)
        {
            // Starting from the unit's own Quality means a unit with no quality rows still reports
            // its base quality, or 0 if the unit is unknown.
            int max = UnitConfigCategory.Instance.Get(unitId)?.Quality ?? 0;
            foreach (UnitQualityConfig config in this.Values)
            {
                if (config.UnitId == unitId && config.Quality > max)
                {
                    max = config.Quality;
                }
            }
            return max;
        }

        public bool GetIsMaxQuality(int unitId, int quality)
        {
            return quality >= this.GetMaxQuality(unitId);
        }

        /// <summary>
        /// 英雄可达的品质中不低于 quality 的最低一档（都低于时为最高一档）
        /// </summary>
        public int GetFixQuality(int unitId, int quality)
        {
            UnitQualityConfig[] configs = this.Values.Where(c => c.UnitId == unitId).OrderBy(c => QualityExtension.GetQualityNo(c.Quality)).ToArray();
            // Picks the first ordered row at or above quality. If there is none, it picks the
            // highest row. If the unit has no rows at all, quality comes back unchanged.
            return configs.FirstOrDefault(c => c.Quality.IsQualityGreaterOrEqual(quality))?.Quality ?? configs.LastOrDefault()?.Quality ?? quality;
        }

        /// <summary>
        /// 该品质的等级上限，不超过 level
        /// </summary>
        public int GetFixLevel(int unitId, int quality, int level)
        {
            UnitQualityConfig config = this.Values.FirstOrDefault(c => c.UnitId == unitId && c.Quality == quality);
            // Without a matching row, level is returned as is.
            return config == null ? level : System.Math.Min(level, config.MaxLevel);
        }

        /// <summary>
        /// 单位升到 level 所需的最低品质；超过最高品质的等级上限时 level 降为该上限。没有品质档时为单位的初始品质
        /// </summary>
        public int GetQualityByLv(int unitId, ref int level)
        {
            int lv = level;
            UnitQualityConfig[] configs = this.Values.Where(c => c.UnitId == unitId).OrderBy(c => QualityExtension.GetQualityNo(c.Quality)).ToArray();
            if (configs.Length == 0)
            {
                return UnitConfigCategory.Instance.Get(unitId)?.Quality ?? 0;
            }
            // The first tier whose cap covers the level decides the quality. For example, with
            // tiers ordered as caps 20, 40 and 60, level 50 gives the third tier with level
            // unchanged, while level 80 falls to the last tier.
            UnitQualityConfig config = configs.FirstOrDefault(c => c.MaxLevel >= lv) ?? configs[configs.Length - 1];
            // The ref level is written back on every path that reaches here; in the level 80
            // example it becomes 60.
            level = System.Math.Min(level, config.MaxLevel);
            return config.Quality;
        }
    }
}
