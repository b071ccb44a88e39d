/*
 * Holds holy item rows, one per unit and level, with the attributes, skill and upgrade cost at
 * that level. Every lookup goes through a private scan for the first row matching unit and level.
 * Each public method handles a missing row its own way: a null pair for attributes, a null skill,
 * or empty arrays for cost. GetRollbackHolyReward adds up the costs of all levels up to a target,
 * for refunds.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 圣物：单位的圣物每级属性与行为树技能
    /// </summary>
    public class HolyItemConfig : IConfig
    {
        public int Id { get; set; }
        public int UnitId;
        public int Level;
        public string[] Attrs = new string[0];
        public int[] Values = new int[0];
        public string Skill;

        /// <summary>
        /// 升到该级消耗的道具
        /// </summary>
        public int[] Items = new int[0];
        /// <summary>
        /// Counts[i] is the amount of Items[i]; the rollback loop reads both arrays using the
        /// length of Items.
        /// </summary>
        public int[] Counts = new int[0];
    }

    public class HolyItemConfigCategory : ConfigCategory<HolyItemConfigCategory, HolyItemConfig>
    {
        private HolyItemConfig GetConfig(int unitId, int level)
        {
            foreach (HolyItemConfig config in this.Values)
            {
                if (config.UnitId == unitId && config.Level == level)
                {
                    return config;
                }
            }
            return null;
        }

        public (string[], int[]) GetAllAttrForLevel(int unitId, int level)
        {
            HolyItemConfig config = this.GetConfig(unitId, level);
            return config == null ? (null, null) : (config.Attrs, config.Values);
        }

        public string GetSkillForLevel(int unitId, int level)
        {
            return this.GetConfig(unitId, level)?.Skill;
        }

        /// <summary>
        /// A unit with no rows reports a max level of 0.
        /// </summary>
        public int GetHolyItemMaxLevelForUnit(int unitId) => this.Values.Where(c => c.UnitId == unitId).Select(c => c.Level).DefaultIfEmpty(0).Max();

        public (int[], int[]) GetUpgradeItemAndCountForLevel(int unitId, int level)
        {
            HolyItemConfig config = this.GetConfig(unitId, level);
            return config == null ? (new int[0], new int[0]) : (config.Items, config.Counts);
        }

        /// <summary>
        /// 回退返还：升到 level 级为止的全部消耗
        /// </summary>
        public Dictionary<int, int> GetRollbackHolyReward(int level, int unitId)
        {
            Dictionary<int, int> reward = new Dictionary<int, int>();
            foreach (HolyItemConfig config in this.Values.Where(c => c.UnitId == unitId && c.Level <= level))
            {
                for (int i = 0; i < config.Items.Length; i++)
                {
                    // Example: level 1 costs item 7 x2, and level 2 costs item 7 x3 plus item 9
                    // x1, so rolling back level 2 gives {7: 5, 9: 1}. GetValueOrDefault starts
                    // each new item at 0.
                    reward[config.Items[i]] = reward.GetValueOrDefault(config.Items[i]) + config.Counts[i];
                }
            }
            return reward;
        }
    }
}
