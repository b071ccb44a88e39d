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

        /// <summary>
        /// 各品质（下标）合成一个英雄所需的魂石数
        /// </summary>
        public static int[] SoulStoneCount => Data.QueryIntArray("SoulStoneCount");

        /// <summary>
        /// 首次使用万能魂石的关卡要求（章, 关）与必出英雄池
        /// </summary>
        public static int[] SoulStoneFirstLv => Data.QueryIntArray("SoulStoneFirstLv");

        public static int[] SoulStoneFirstLvPool => Data.QueryIntArray("SoulStoneFirstLvPool");

        /// <summary>
        /// 普通召唤首次出各档橙卡时必出的英雄
        /// </summary>
        public static int[] DrawFirstOrange => Data.QueryIntArray("DrawFirstOrange");

        public static int[] DrawFirstOrangeSS => Data.QueryIntArray("DrawFirstOrangeSS");

        public static int[] DrawFirstOrangeSSS => Data.QueryIntArray("DrawFirstOrangeSSS");

        public static int[] DrawFirstOrangeDimming => Data.QueryIntArray("DrawFirstOrangeDimming");

        /// <summary>
        /// 阵营召唤第 5 抽必出的暗影英雄；第二只暗影英雄的抽数区间与英雄
        /// </summary>
        public static int[] RaceDrawFirstCard => Data.QueryIntArray("RaceDrawFirstCard");

        public static int[] RaceDrawSecondCount => Data.QueryIntArray("RaceDrawSecondCount");

        public static int[] RaceDrawSecondCard => Data.QueryIntArray("RaceDrawSecondCard");

        /// <summary>
        /// 图纸召唤第 50 抽给碎片的图纸
        /// </summary>
        public static int[] ShapeMinDrawItems2 => Data.QueryIntArray("ShapeMinDrawItems2");

        /// <summary>
        /// 神域宝箱开满 10 个的保底奖励（道具 id, 数量）
        /// </summary>
        public static int[] GodRegionBoxGuarantees => Data.QueryIntArray("GodRegionBoxGuarantees");

        /// <summary>
        /// 各品质（下标）英雄碎片合成一个英雄所需的数量
        /// </summary>
        public static int[] UnitPieceNum => Data.QueryIntArray("UnitPieceNum");
    }
}
