/*
 * Looks up growth factors by a (Level, LevelStep) pair, scanning every row on each call.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 成长系数：等级与阶段对应的成长倍数
    /// </summary>
    public class UnitGrowFactorConfig : IConfig
    {
        public int Id { get; set; }
        public int Level;
        public int LevelStep;
        public Fix64 Factor;
    }

    public class UnitGrowFactorConfigCategory : ConfigCategory<UnitGrowFactorConfigCategory, UnitGrowFactorConfig>
    {
        public UnitGrowFactorConfig GetConfig(int level, int levelStep)
        {
            foreach (UnitGrowFactorConfig config in this.Values)
            {
                if (config.Level == level && config.LevelStep == levelStep)
                {
                    return config;
                }
            }
            return null;
        }

        /// <summary>
        /// 下一档（等级、阶段依次更大的第一档）；没有时为下一级
        /// </summary>
        public UnitGrowFactorConfig GetNextConfig(int level, int levelStep)
        {
            UnitGrowFactorConfig next = null;
            foreach (UnitGrowFactorConfig config in this.Values)
            {
                // A row comes after the current tier if its Level is higher, or if its Level is
                // equal and its LevelStep is higher.
                bool after = config.Level > level || config.Level == level && config.LevelStep > levelStep;
                // Among later rows, the smallest (Level, LevelStep) pair wins. For example, with
                // rows (1,0), (1,2) and (2,0) and input (1,0), the result is (1,2).
                if (after && (next == null || config.Level < next.Level || config.Level == next.Level && config.LevelStep < next.LevelStep))
                {
                    next = config;
                }
            }
            // When no later row exists, a new config for the next level at step 0 is returned with
            // Factor left at its default; it is not added to the table.
            return next ?? new UnitGrowFactorConfig { Level = level + 1, LevelStep = 0 };
        }
    }
}
