/*
 * Helpers for unit display names, star count, attribute formulas, level-up costs and battle
 * features. Both Feature_RefOther overloads add values into battleData.Groups via Refresh. The
 * second also routes ability-tagged keys into a CharacterAbility and builds a delegate that
 * reverses each addition. The cost helpers sum config rows over an inclusive level range.
 */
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
            // Integer division: quality 1 → 1, 2 → 1, 3 → 2, 4 → 2, and 0 → 0.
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
                // A non-positive group falls back to 33: with group 0, Atk 10 and mult 1.5 add 15
                // to group 33.
                battleData.Groups.Refresh(group > 0 ? group : 33, key, featureData.QueryFix64(key) * mult);
            }
        }

        /// <summary>
        /// 添加属性节点：各属性（× percent，有上限时累计不超过上限）计入属性组 group（属于能力标签的计入能力），reset 时先清空该组；
        /// addFeature 时返回移除这些加成的动作
        /// </summary>
        public System.Action Feature_RefOther(BattleData battleData, CharacterAbility ability, long group, SubUnit from, SubUnit to, System.Collections.Generic.List<FeatureData> featureDatas, UnitSkillConfig config, Fix64 percent, bool reset, bool addFeature)
        {
            if (reset)
            {
                // Clearing first leaves the group holding only what this call adds.
                battleData.Groups.Clear(group);
            }
            System.Action remove = null;
            foreach (FeatureData featureData in featureDatas)
            {
                Fix64 value = featureData.RealValue * percent;
                // Keys that parse as an AbilityTag go to the ability and skip the group;
                // Enum.TryParse also accepts numeric strings such as "3". When ability is null,
                // every key goes to the group.
                if (ability != null && System.Enum.TryParse(featureData.Key, out AbilityTag tag))
                {
                    ability.AddAbility(tag, value);
                    remove += () => ability.AddAbility(tag, -value);
                    continue;
                }
                if (featureData.Upper > 0)
                {
                    // Upper caps the group total: with Upper 50, 40 already in the group and value
                    // 20, the result is min(20, 10) = 10. With 60 already there it is max(0, -10)
                    // = 0.
                    value = Fix64.Max(Fix64.zero, Fix64.Min(value, (Fix64)featureData.Upper - (battleData.Groups.GetGroup(group)?.GetValue(featureData.Key) ?? Fix64.zero)));
                }
                battleData.Groups.Refresh(group, featureData.Key, value);
                // Each lambda captures its own iteration's value, so the undo subtracts exactly
                // what was added after clamping.
                remove += () => battleData.Groups.Refresh(group, featureData.Key, -value);
            }
            // The undo delegate is always built but handed back only when addFeature is set.
            return addFeature ? remove : null;
        }

        /// <summary>
        /// 记下绑定关系：绑定目标时目标记住来源，死亡移除时来源记住目标
        /// </summary>
        public void Feature_Bind(SubUnit from, SubUnit to, bool bindTarget, bool addBindTarget, System.Action action)
        {
            if (bindTarget)
            {
                to.BattleData.SetOther("BindId", from.Id);
            }
            if (addBindTarget)
            {
                from.BattleData.SetOther("BindId", to.Id);
            }
        }

        /// <summary>
        /// 按属性配置 id 取单位的属性值
        /// </summary>
        public Fix64 GetRealValue(UnitData unitData, Fix64 attrId)
        {
            string key = AttrConfigCategory.Instance.Get(attrId.int_value)?.Key;
            // An unknown attribute id yields zero rather than a lookup by a null key.
            return key == null ? Fix64.zero : unitData.UnitAttr.Get(key);
        }

        /// <summary>
        /// 品质倍数（0 表示不加成）
        /// </summary>
        public Fix64 GetQualityFactor(UnitType unitType, int unitId, int quality, string key)
        {
            // The first config matching both unit id and quality wins; no match gives zero.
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
            // Without a row, level 10 falls back to 9, and level 1 to 0.
            return UnitGrowFactorConfigCategory.Instance.GetConfig(level, levelStep)?.Factor ?? (Fix64)(level - 1);
        }

        /// <summary>
        /// (配置值 + 成长 × 系数) × 倍数；格挡为百分数
        /// </summary>
        public Fix64 GetConfigAttr(string key, Fix64 config, Fix64 grow, Fix64 mult, Fix64 factor)
        {
            // Example: config 100, grow 5, factor 9 and mult 1.2 give (100 + 45) × 1.2 = 174; for
            // Block the result is 1.74.
            Fix64 value = (config + grow * factor) * mult;
            return key == "Block" ? value / Fix64.hundred : value;
        }

        /// <summary>
        /// 从 from 级一级级升过 to 级所花的金币（UnitLevelConfig 第 from..to 行之和）
        /// </summary>
        public long GetUpgradeCostGold(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            // Both ends are inclusive: from 2 to 4 sums rows 2, 3 and 4; from > to gives 0, and
            // missing rows add 0.
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Gold ?? 0;
            }
            return sum;
        }

        public long GetUpgradeCostExp(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            // The same inclusive summation, over the Exp column.
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Exp ?? 0;
            }
            return sum;
        }

        public int GetUpgradeCostDust(Player player, int unitType, int from, int to)
        {
            int sum = 0;
            // The same inclusive summation, over the Dust column, kept in an int.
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
            // Same format as GetUnitFullName; a missing config leaves only the id, as in "(1001)".
            return $"{UnitConfigCategory.Instance.Get(unitId)?.Name}({unitId})";
        }
    }
}
