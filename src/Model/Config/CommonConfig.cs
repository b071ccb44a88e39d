using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// 全局常数：config/CommonConfig.json 是一个对象，每个键对应这里同名的静态属性
    /// </summary>
    public static class CommonConfig
    {
        static CommonConfig()
        {
            Reload();
        }

        public static void Reload()
        {
            if (!ConfigHelper.ExistText(nameof(CommonConfig)))
            {
                return;
            }
            JObject values = JObject.Parse(ConfigHelper.GetText(nameof(CommonConfig)));
            JsonSerializer serializer = JsonSerializer.Create(DData.Settings);
            foreach (PropertyInfo property in typeof(CommonConfig).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (values.TryGetValue(property.Name, out JToken token))
                {
                    property.SetValue(null, token.ToObject(property.PropertyType, serializer));
                }
            }
        }

        /// <summary>
        /// 新角色的头像
        /// </summary>
        public static int RoleInitIcon { get; set; }

        /// <summary>
        /// 新角色的初始物品：物品 id 与数量成对
        /// </summary>
        public static int[] RoleInitItems { get; set; } = new int[0];

        /// <summary>
        /// 新角色的初始单位
        /// </summary>
        public static int[] RoleInitUnits { get; set; } = new int[0];

        /// <summary>
        /// 开放势力塔的势力
        /// </summary>
        public static List<int> RaceTowerOpenRaces { get; set; } = new List<int>();

        /// <summary>
        /// 各势力塔开放的星期（周一为 1）：{势力: [星期]}
        /// </summary>
        public static Dictionary<int, List<int>> RaceTowerOpenDay { get; set; } = new Dictionary<int, List<int>>();

        /// <summary>
        /// 势力塔每天的挑战次数
        /// </summary>
        public static int RaceTowerBattleNum { get; set; }

        /// <summary>
        /// 钻石大冒险开放的星期
        /// </summary>
        public static int[] DiamondAdventureStartDay { get; set; } = new int[0];

        /// <summary>
        /// 援军槽位按通关数开放的门槛
        /// </summary>
        public static int[] ReinforementLevel { get; set; } = new int[0];

        /// <summary>
        /// 探索挂机时间的基础上限（秒）
        /// </summary>
        public static int ExploreMaxTime { get; set; }

        /// <summary>
        /// 花钻石立即完成：[每多少分钟, 花多少钻石]
        /// </summary>
        public static int[] QuickCompleteDiamond { get; set; } = new int[] { 1, 0 };

        /// <summary>
        /// 远野塔一章的满星
        /// </summary>
        public static int TohnoMaxStar { get; set; }
    }
}
