using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 通用常量表：config/CommonConfig.json 的一个对象，按键读取
    /// </summary>
    public static class CommonConfig
    {
        private static DData s_Data;

        private static DData Data => s_Data ??= ConfigHelper.ExistText("CommonConfig") ? DData.FromJson(ConfigHelper.GetText("CommonConfig")) : new DData();

        public static void Reload()
        {
            s_Data = null;
        }

        /// <summary>
        /// 战斗服的战斗版本
        /// </summary>
        public static long BattleVersion => Data.QueryLong("BattleVersion");

        public static Fix64 BlockReduce => Data.QueryFix64("BlockReduce");

        public static Fix64 EnemyJobFightingLimit => Data.QueryFix64("EnemyJobFightingLimit");

        public static Fix64 HeroSpiritChgPercent => Data.QueryFix64("HeroSpiritChgPercent");

        /// <summary>
        /// 偷盾的间隔（秒）
        /// </summary>
        public static Fix64 StealShieldCd => Data.QueryFix64("StealShieldCd");

        public static List<int> SummonBindAttrs => Data.QueryIntList("SummonBindAttrs") ?? new List<int>();

        public static List<int> UnitAttrs => Data.QueryIntList("UnitAttrs") ?? new List<int>();

        public static List<BuffType> GanDianBuffs => Data.QueryList<BuffType>("GanDianBuffs") ?? new List<BuffType>();

        /// <summary>
        /// 隐身持续时间（秒）
        /// </summary>
        public static Fix64 StealthTime => Data.QueryFix64("StealthTime");

        public static List<int> SummonExtAttrs => Data.QueryIntList("SummonExtAttrs") ?? new List<int>();
    }
}
