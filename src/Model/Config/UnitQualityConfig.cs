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
    }

    public class UnitQualityConfigCategory : ConfigCategory<UnitQualityConfigCategory, UnitQualityConfig>
    {
        public int GetMaxQuality(int unitId)
        {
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
    }
}
