using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 英雄可达的品质与各品质的等级上限；UnitId 为 0 的行适用于没有专门配置的英雄
    /// </summary>
    public class UnitQualityConfig : IConfig
    {
        public int Id { get; set; }

        public int UnitId { get; set; }

        public int Quality { get; set; }

        public int MaxLevel { get; set; }
    }

    public class UnitQualityConfigCategory : ConfigCategory<UnitQualityConfigCategory, UnitQualityConfig>
    {
        private UnitQualityConfig[] GetConfigs(int unitId)
        {
            UnitQualityConfig[] configs = this.Values.Where(c => c.UnitId == unitId).ToArray();
            return configs.Length > 0 ? configs : this.Values.Where(c => c.UnitId == 0).ToArray();
        }

        /// <summary>
        /// 英雄可达的品质中不低于 quality 的最低一档（都低于时为最高一档）
        /// </summary>
        public int GetFixQuality(int unitId, int quality)
        {
            UnitQualityConfig[] configs = this.GetConfigs(unitId).OrderBy(c => QualityExtension.GetQualityNo(c.Quality)).ToArray();
            return configs.FirstOrDefault(c => c.Quality.IsQualityGreaterOrEqual(quality))?.Quality ?? configs.LastOrDefault()?.Quality ?? quality;
        }

        /// <summary>
        /// 该品质的等级上限，不超过 level
        /// </summary>
        public int GetFixLevel(int unitId, int quality, int level)
        {
            UnitQualityConfig config = this.GetConfigs(unitId).FirstOrDefault(c => c.Quality == quality);
            return config == null ? level : System.Math.Min(level, config.MaxLevel);
        }
    }
}
