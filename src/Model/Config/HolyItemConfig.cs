using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 圣物升级：升到 Level 级消耗的道具；UnitId 为 0 的行适用于没有专门配置的英雄
    /// </summary>
    public class HolyItemConfig : IConfig
    {
        public int Id { get; set; }

        public int UnitId { get; set; }

        public int Level { get; set; }

        public int[] Items { get; set; } = new int[0];

        public int[] Counts { get; set; } = new int[0];
    }

    public class HolyItemConfigCategory : ConfigCategory<HolyItemConfigCategory, HolyItemConfig>
    {
        private IEnumerable<HolyItemConfig> GetConfigs(int unitId)
        {
            List<HolyItemConfig> configs = this.Values.Where(c => c.UnitId == unitId).ToList();
            return configs.Count > 0 ? configs : this.Values.Where(c => c.UnitId == 0);
        }

        public int GetHolyItemMaxLevelForUnit(int unitId) => this.GetConfigs(unitId).Select(c => c.Level).DefaultIfEmpty(0).Max();

        public (int[], int[]) GetUpgradeItemAndCountForLevel(int unitId, int level)
        {
            HolyItemConfig config = this.GetConfigs(unitId).FirstOrDefault(c => c.Level == level);
            return config == null ? (new int[0], new int[0]) : (config.Items, config.Counts);
        }

        /// <summary>
        /// 回退返还：升到 level 级为止的全部消耗
        /// </summary>
        public Dictionary<int, int> GetRollbackHolyReward(int level, int unitId)
        {
            Dictionary<int, int> reward = new Dictionary<int, int>();
            foreach (HolyItemConfig config in this.GetConfigs(unitId).Where(c => c.Level <= level))
            {
                for (int i = 0; i < config.Items.Length; i++)
                {
                    reward[config.Items[i]] = reward.GetValueOrDefault(config.Items[i]) + config.Counts[i];
                }
            }
            return reward;
        }
    }
}
