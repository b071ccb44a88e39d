/*
 * Maps a hero quality to a skill count and to the level thresholds at which skill levels rise.
 * Both public lookups go through a linear scan that returns the first row with a matching Quality.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄品质对应的技能数与技能升级的等级
    /// </summary>
    public class UnitLvConfig : IConfig
    {
        public int Id { get; set; }
        public int Quality;
        public int SkillNum;
        public int[] SkillLevels = new int[0];
    }

    public class UnitLvConfigCategory : ConfigCategory<UnitLvConfigCategory, UnitLvConfig>
    {
        private UnitLvConfig GetByQuality(int quality)
        {
            foreach (UnitLvConfig config in this.Values)
            {
                if (config.Quality == quality)
                {
                    return config;
                }
            }
            return null;
        }

        public int GetMaxSkillNum(int quality, UnitForce force)
        {
            // A quality with no row yields 0 skills.
            return this.GetByQuality(quality)?.SkillNum ?? 0;
        }

        /// <summary>
        /// 第 index 个技能的等级：品质解锁该技能后，按达到的升级等级数计（至少 1 级）
        /// </summary>
        public int GetSkillLv(int index, int level, int refQuality, int unitId, int awaken, int quality)
        {
            // Falls back to refQuality when quality has no row; if neither has a row, the result
            // is 0.
            UnitLvConfig config = this.GetByQuality(quality) ?? this.GetByQuality(refQuality);
            if (config == null || index > config.SkillNum)
            {
                return 0;
            }
            // Each threshold reached adds one level to the base of 1. For example, with
            // SkillLevels {10, 20, 40} and level 25, the loop counts 10 and 20 and returns 3.
            int skillLv = 1;
            foreach (int lv in config.SkillLevels)
            {
                if (level >= lv)
                {
                    ++skillLv;
                }
            }
            return skillLv;
        }
    }
}
