/*
 * Builds value/label option lists for editor drop-downs: a fixed list of comparison operators,
 * lists made from enums, and a buff list read from the buff config. The static fields are built
 * once and shared. The getters other than GetUnitRaces build a new list on each call.
 */
using System;
using NPBehave;

namespace ETHotfix
{
    /// <summary>
    /// 行为树编辑器的下拉选项：比较方式、Buff、职业、势力、单位类型、效果分类、取目标的各项
    /// </summary>
    public static class BehaviourHelper
    {
        public static readonly PopupValues<string> ConditionOpTypes = new PopupValues<string>()
            .Add("Equal", "等于").Add("NoEqual", "不等于").Add("Greater", "大于").Add("Smaller", "小于")
            .Add("GreaterEqual", "大于等于").Add("SmallerEqual", "小于等于").Add("EveryN", "每N次").Add("EveryNNext", "每第N+1次");

        public static readonly PopupValues<int> s_UnitJobType = FromEnum<UnitJob>();

        public static readonly PopupValues<int> s_UnitRaceType = FromEnum<UnitRace>();

        public static readonly PopupValues<int> FeatureTargets = FromEnum<FeatureTarget>();

        /// <summary>
        /// Rebuilt on every read from the current buff configs. Each entry is keyed by config id
        /// and labelled with the id and the buff type.
        /// </summary>
        public static PopupValues<int> BuffSelectTypes
        {
            get
            {
                PopupValues<int> values = new PopupValues<int>();
                foreach (BuffConfig config in BuffConfigCategory.Instance.Values)
                {
                    values.Add(config.Id, $"{config.Id} {config.BuffType}");
                }
                return values;
            }
        }

        /// <summary>
        /// Returns the shared static race list instead of building a new one as the neighbouring
        /// getters do.
        /// </summary>
        public static PopupValues<int> GetUnitRaces() => s_UnitRaceType;

        public static PopupValues<int> GetUnitTypes() => FromEnum<UnitType>();

        public static PopupValues<int> GetEffectType() => FromEnum<EffectType>();

        public static PopupValues<int> GetSkillSites() => FromEnum<SkillSite>();

        public static PopupValues<int> GetSkillScope() => FromEnum<SkillScope>();

        public static PopupValues<int> GetSkillAIs() => FromEnum<UnitAI>();

        public static PopupValues<int> GetSkillSorts() => FromEnum<SkillSort>();

        public static PopupValues<int> GetSkillRequire() => FromEnum<SkillRequire>();

        private static PopupValues<int> FromEnum<T>() where T : struct, Enum
        {
            PopupValues<int> values = new PopupValues<int>();
            // Each enum member becomes one option, with its integer as the value and its name as
            // the label, in the order Enum.GetValues returns.
            foreach (T value in Enum.GetValues<T>())
            {
                values.Add(Convert.ToInt32(value), value.ToString());
            }
            return values;
        }
    }
}
