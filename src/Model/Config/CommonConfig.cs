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
        /// 新角色的头像
        /// </summary>
        public static int RoleInitIcon => Data.QueryInt("RoleInitIcon");

        /// <summary>
        /// 新角色的初始物品：物品 id 与数量成对
        /// </summary>
        public static List<int> RoleInitItems => Data.QueryIntList("RoleInitItems") ?? new List<int>();

        /// <summary>
        /// 新角色的初始单位
        /// </summary>
        public static List<int> RoleInitUnits => Data.QueryIntList("RoleInitUnits") ?? new List<int>();

        /// <summary>
        /// 开放势力塔的势力
        /// </summary>
        public static List<int> RaceTowerOpenRaces => Data.QueryIntList("RaceTowerOpenRaces") ?? new List<int>();

        /// <summary>
        /// 各势力塔开放的星期（周一为 1）：{势力: [星期]}
        /// </summary>
        public static DData RaceTowerOpenDay => Data.QueryData("RaceTowerOpenDay") ?? new DData();

        /// <summary>
        /// 势力塔每天的挑战次数
        /// </summary>
        public static int RaceTowerBattleNum => Data.QueryInt("RaceTowerBattleNum");

        /// <summary>
        /// 钻石大冒险开放的星期
        /// </summary>
        public static List<int> DiamondAdventureStartDay => Data.QueryIntList("DiamondAdventureStartDay") ?? new List<int>();

        /// <summary>
        /// 援军槽位按通关数开放的门槛
        /// </summary>
        public static int[] ReinforementLevel => Data.QueryIntArray("ReinforementLevel") ?? new int[0];

        /// <summary>
        /// 探索挂机时间的基础上限（秒）
        /// </summary>
        public static int ExploreMaxTime => Data.QueryInt("ExploreMaxTime");

        /// <summary>
        /// 花钻石立即完成：[每多少分钟, 花多少钻石]
        /// </summary>
        public static int[] QuickCompleteDiamond => Data.QueryIntArray("QuickCompleteDiamond") ?? new[] { 1, 0 };

        /// <summary>
        /// 远野塔一章的满星
        /// </summary>
        public static int TohnoMaxStar => Data.QueryInt("TohnoMaxStar");
    }
}
