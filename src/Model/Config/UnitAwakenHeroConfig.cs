/*
 * Awakening bonuses per unit and awakening level, with two lookups that each scan all rows and
 * take the first match.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄觉醒：基础加成（生命、攻击、防御）、百分比与职业加成
    /// </summary>
    public class UnitAwakenHeroConfig : IConfig
    {
        public int Id { get; set; }
        public int UnitId;
        public int Awaken;
        /// <summary>
        /// Holds three base values; a row whose array was read shorter than three is skipped by
        /// GetCongfig.
        /// </summary>
        public Fix64[] BassValue = new Fix64[3];
        public Fix64 BassPer;
        public string JobAttr;
        public Fix64 JobValue;
    }

    public class UnitAwakenHeroConfigCategory : ConfigCategory<UnitAwakenHeroConfigCategory, UnitAwakenHeroConfig>
    {
        public UnitAwakenHeroConfig GetCongfig(int unitId, int awaken)
        {
            foreach (UnitAwakenHeroConfig config in this.Values)
            {
                if (config.UnitId == unitId && config.Awaken == awaken && config.BassValue.Length >= 3)
                {
                    return config;
                }
            }
            return null;
        }

        public UnitAwakenHeroConfig GetJobConfig(int unitId, int awaken)
        {
            foreach (UnitAwakenHeroConfig config in this.Values)
            {
                // Only rows with a job attribute qualify, so for the same unit and level this may
                // pick a different row than GetCongfig.
                if (config.UnitId == unitId && config.Awaken == awaken && !string.IsNullOrEmpty(config.JobAttr))
                {
                    return config;
                }
            }
            return null;
        }
    }
}
