/*
 * Shared battle and lineup constants: an unset-position marker, a log switch, a comparison
 * tolerance, slot tables and the part-skill level rule.
 */
using System;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// AttrRequires is built once, when the type initializes, from every GlobalAttrRequire value
    /// except None.
    /// </summary>
    public static class GlobalConstant
    {
        /// <summary>
        /// 未设置的位置
        /// </summary>
        public static readonly Fix3 DefaultFix3 = new Fix3(Fix64.MinValue, Fix64.MinValue, Fix64.MinValue);

        /// <summary>
        /// 是否写战斗日志
        /// </summary>
        public static bool PrintBattleLog;

        /// <summary>
        /// 定点数比较的容差
        /// </summary>
        public static readonly Fix64 Fix64TOLERANCE = 0.0001f;

        /// <summary>
        /// 部件（炮台、护甲、增幅器）的技能等级：每两档品质升一级
        /// </summary>
        public static int GetPartSkillLevel(int quality)
        {
            // Example: quality 5 gives (5 + 1) / 2 = 3 and quality 4 gives 2; qualities 1 and 2
            // both give 1, and zero or negative quality gives 1.
            return quality <= 0 ? 1 : (quality + 1) / 2;
        }

        /// <summary>
        /// 试炼山谷的全部上阵槽位（HpP/CdP/HolyP 按此顺序）
        /// </summary>
        public static readonly int[] AllTrialSlot = { 101, 102, 103, 104, 105, 106, 201, 202 };

        /// <summary>
        /// 英雄上阵槽位：前排 101-106，队长位 201
        /// </summary>
        public static readonly System.Collections.Generic.List<int> AllHeroSlot = new System.Collections.Generic.List<int> { 101, 102, 103, 104, 105, 106, 201 };

        /// <summary>
        /// 机械师（炮台机器人）的槽位
        /// </summary>
        public static readonly int TurretRoboteSlot = 302;

        /// <summary>
        /// 机器人队伍中英灵与先锋依次所在的槽位
        /// </summary>
        public static readonly int[] GuardRoboteSlot = { 101, 102, 103, 104, 105, 106 };
        /// <summary>
        /// The two remaining robot slots; together with GuardRoboteSlot they match AllTrialSlot
        /// exactly.
        /// </summary>
        public static readonly int[] ChargerRoboteSlot = { 201, 202 };

        /// <summary>
        /// 答题活动持续的天数
        /// </summary>
        public static readonly int QuestionDay = 7;

        /// <summary>
        /// 英雄的装备部位，按部位序号排列
        /// </summary>
        public static readonly EquipType[] EquipTypes = { EquipType.Weapon, EquipType.Helmet, EquipType.Armour, EquipType.Accessory };

        /// <summary>
        /// 共鸣取等级、装备与圣物的最强英雄数
        /// </summary>
        public const int ResonanceTopCount = 5;

        /// <summary>
        /// 共鸣突破前共享等级的上限
        /// </summary>
        public const int ResonanceLevelLimit = 240;

        /// <summary>
        /// 全部全局属性条件
        /// </summary>
        public static readonly GlobalAttrRequire[] AttrRequires = Enum.GetValues<GlobalAttrRequire>().Where(r => r != GlobalAttrRequire.None).ToArray();
    }
}
