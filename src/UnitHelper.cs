using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位辅助：名字、星级、属性成长的计算、技能特性属性
    /// </summary>
    public class UnitHelper : SingleComponent<UnitHelper>
    {
        /// <summary>
        /// 每两档品质一颗星
        /// </summary>
        public int GetStar(int quality)
        {
            return (quality + 1) / 2;
        }

        public string GetUnitFullName(int unitId)
        {
            return $"{UnitConfigCategory.Instance.Get(unitId)?.Name}({unitId})";
        }

        /// <summary>
        /// 技能特性：特性数据中的各属性乘以倍数，计入目标的技能属性组 33
        /// </summary>
        public void Feature_RefOther(BattleData battleData, int group, UnitData unitData, DData featureData, UnitSkillConfig config, Fix64 mult)
        {
            foreach (string key in featureData.Keys)
            {
                battleData.Groups.Refresh(group > 0 ? group : 33, key, featureData.QueryFix64(key) * mult);
            }
        }

        /// <summary>
        /// 品质倍数（0 表示不加成）
        /// </summary>
        public Fix64 GetQualityFactor(UnitType unitType, int unitId, int quality, string key)
        {
            foreach (UnitQualityConfig config in UnitQualityConfigCategory.Instance.Values)
            {
                if (config.UnitId == unitId && config.Quality == quality)
                {
                    return config.Factor;
                }
            }
            return Fix64.zero;
        }

        /// <summary>
        /// 成长系数：成长表的系数，没有该档时按已升的级数
        /// </summary>
        public Fix64 GetGrowFactor(UnitType unitType, int level, int levelStep, string key)
        {
            return UnitGrowFactorConfigCategory.Instance.GetConfig(level, levelStep)?.Factor ?? (Fix64)(level - 1);
        }

        /// <summary>
        /// (配置值 + 成长 × 系数) × 倍数；格挡为百分数
        /// </summary>
        public Fix64 GetConfigAttr(string key, Fix64 config, Fix64 grow, Fix64 mult, Fix64 factor)
        {
            Fix64 value = (config + grow * factor) * mult;
            return key == "Block" ? value / Fix64.hundred : value;
        }

        /// <summary>
        /// 从 from 级一级级升过 to 级所花的金币（UnitLevelConfig 第 from..to 行之和）
        /// </summary>
        public long GetUpgradeCostGold(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Gold ?? 0;
            }
            return sum;
        }

        public long GetUpgradeCostExp(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Exp ?? 0;
            }
            return sum;
        }

        public int GetUpgradeCostDust(Player player, int unitType, int from, int to)
        {
            int sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Dust ?? 0;
            }
            return sum;
        }

        /// <summary>
        /// 日志里的单位名：名字加配置 id
        /// </summary>
        public string GetUnitTopName(int unitId)
        {
            return $"{UnitConfigCategory.Instance.Get(unitId)?.Name}({unitId})";
        }
    }
}
