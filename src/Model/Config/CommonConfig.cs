using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 通用常量表：config/CommonConfig.json 为一个对象，键为字段名
    /// </summary>
    public static class CommonConfig
    {
        /// <summary>
        /// 各品质（下标）合成一个英雄所需的魂石数
        /// </summary>
        public static int[] SoulStoneCount;
        /// <summary>
        /// 首次使用万能魂石的关卡要求（章, 关）与必出英雄池
        /// </summary>
        public static int[] SoulStoneFirstLv;
        public static int[] SoulStoneFirstLvPool;
        /// <summary>
        /// 普通召唤首次出各档橙卡时必出的英雄
        /// </summary>
        public static int[] DrawFirstOrange;
        public static int[] DrawFirstOrangeSS;
        public static int[] DrawFirstOrangeSSS;
        public static int[] DrawFirstOrangeDimming;
        /// <summary>
        /// 阵营召唤第 5 抽必出的暗影英雄；第二只暗影英雄的抽数区间与英雄
        /// </summary>
        public static int[] RaceDrawFirstCard;
        public static int[] RaceDrawSecondCount;
        public static int[] RaceDrawSecondCard;
        /// <summary>
        /// 图纸召唤第 50 抽给碎片的图纸
        /// </summary>
        public static int[] ShapeMinDrawItems2;
        /// <summary>
        /// 神域宝箱开满 10 个的保底奖励（道具 id, 数量）
        /// </summary>
        public static int[] GodRegionBoxGuarantees;
        /// <summary>
        /// 各品质（下标）英雄碎片合成一个英雄所需的数量
        /// </summary>
        public static int[] UnitPieceNum;

        /// <summary>
        /// 战斗服的战斗版本
        /// </summary>
        public static long BattleVersion;

        public static Fix64 BlockReduce;

        public static Fix64 EnemyJobFightingLimit;

        public static Fix64 HeroSpiritChgPercent;

        /// <summary>
        /// 偷盾的间隔（秒）
        /// </summary>
        public static Fix64 StealShieldCd;

        public static List<int> SummonBindAttrs = new List<int>();

        public static List<int> UnitAttrs = new List<int>();

        public static List<BuffType> GanDianBuffs = new List<BuffType>();

        /// <summary>
        /// 隐身持续时间（秒）
        /// </summary>
        public static Fix64 StealthTime;

        public static List<int> SummonExtAttrs = new List<int>();

        /// <summary>
        /// 新角色的头像
        /// </summary>
        public static int RoleInitIcon;

        /// <summary>
        /// 新角色的初始物品：物品 id 与数量成对
        /// </summary>
        public static int[] RoleInitItems = new int[0];

        /// <summary>
        /// 新角色的初始单位
        /// </summary>
        public static int[] RoleInitUnits = new int[0];

        /// <summary>
        /// 开放势力塔的势力
        /// </summary>
        public static List<int> RaceTowerOpenRaces = new List<int>();

        /// <summary>
        /// 各势力塔开放的星期（周一为 1）：{势力: [星期]}
        /// </summary>
        public static Dictionary<int, List<int>> RaceTowerOpenDay = new Dictionary<int, List<int>>();

        /// <summary>
        /// 势力塔每天的挑战次数
        /// </summary>
        public static int RaceTowerBattleNum;

        /// <summary>
        /// 钻石大冒险开放的星期
        /// </summary>
        public static int[] DiamondAdventureStartDay = new int[0];

        /// <summary>
        /// 援军槽位按通关数开放的门槛
        /// </summary>
        public static int[] ReinforementLevel = new int[0];

        /// <summary>
        /// 探索挂机时间的基础上限（秒）
        /// </summary>
        public static int ExploreMaxTime;

        /// <summary>
        /// 花钻石立即完成：[每多少分钟, 花多少钻石]
        /// </summary>
        public static int[] QuickCompleteDiamond = { 1, 0 };

        /// <summary>
        /// 远野塔一章的满星
        /// </summary>
        public static int TohnoMaxStar;

        /// <summary>
        /// 嘉年华抽奖、集结抽奖每抽附赠的道具（id, 数量成对）
        /// </summary>
        public static int[] CarnivalDrawExtraItems = new int[0];
        public static int[] RallyDrawExtraItems = new int[0];

        /// <summary>
        /// 嘉年华翻牌各关（下标为关）的牌数与限时（秒）；连续翻对第 n 次的加分
        /// </summary>
        public static int[] CarnivalCardLevelNum = new int[0];
        public static int[] CarnivalCardLevelTime = new int[0];
        public static int[] CarnivalCardScorePlus = { 0 };

        /// <summary>
        /// 集结拼图的连线奖励规则
        /// </summary>
        public static RallyPuzzleRule RallyPuzzleRule = new RallyPuzzleRule { Size = 5 };

        /// <summary>
        /// 集结竞技第 n 次（下标）钻石削弱、第 n 次付费挑战的价格
        /// </summary>
        public static int[] RallyMatchWeakenCost = { 0 };
        public static int[] RallyMatchChallengeCost = { 0 };

        /// <summary>
        /// 收藏值达到各门槛时各开放一个收藏品技能槽
        /// </summary>
        public static int[] CollectionSlots = new int[0];

        /// <summary>
        /// 英雄背包的基础容量
        /// </summary>
        public static int HeroBagLimit;

        /// <summary>
        /// 主题抽奖每抽另给的道具（与主题道具按下标对应）：冰雪、踏青、市场、星光摩天轮
        /// </summary>
        public static int[] IceSnowDrawExtraItems = new int[0];
        public static int[] SpringOutingDrawExtraItems = new int[0];
        public static int[] MarketDrawExtraItems = new int[0];
        public static int[] MarketStarDrawExtraItems = new int[0];

        /// <summary>
        /// 限时市场各抽奖道具（与主题道具按下标对应）一抽的积分
        /// </summary>
        public static int[] MarketDrawScore = new int[0];

        /// <summary>
        /// 远野之战第几次扫荡（下标）花的钻石
        /// </summary>
        public static int[] ThemeTohnoTowerCost = new int[0];

        /// <summary>
        /// 美味 2048 合成出各级食物（下标）得的分
        /// </summary>
        public static int[] YummySynthesisAddScroe = new int[0];

        /// <summary>
        /// 发到战区（跨服）的游戏日志类型
        /// </summary>
        public static string[] ZoneServerLogRecords = new string[0];

        /// <summary>
        /// 躲避球可选的英雄；各英雄（同下标 1..3）的数据，[0] 为血量倍数
        /// </summary>
        public static int[] DodgeBallHero = new int[0];
        public static float[] DodgeBallHero1;
        public static float[] DodgeBallHero2;
        public static float[] DodgeBallHero3;
        /// <summary>
        /// 躲避球标准数据，[0] 为标准血量
        /// </summary>
        public static float[] DodgeBallStdData;
        /// <summary>
        /// 躲避球两种礼物，[0] 为每个的得分
        /// </summary>
        public static float[] DodgeBallGift1;
        public static float[] DodgeBallGift2;

        /// <summary>
        /// 泡泡龙各等级两种泡泡的得分（每级两个数）
        /// </summary>
        public static int[] HalloweenBubbleAddScroe;

        /// <summary>
        /// 跳一跳各等级自动游戏的得分区间（每级最小、最大）
        /// </summary>
        public static int[] JumpMapGameAutoScore;

        /// <summary>
        /// 万圣节抽选每抽额外获得的各活动道具数（与 ThemesConfig.Items 同序）
        /// </summary>
        public static int[] HalloweenDrawExtraItems;

        /// <summary>
        /// 冰雪祝愿可选的奖励数：[0] 未购买，[1] 已购买
        /// </summary>
        public static int[] IceSnowWishSelectCount;
        /// <summary>
        /// 机器人队伍（神之陨落、平衡测试）可用的外形与三部件：兵营、护甲、炮台的单位 id
        /// </summary>
        public static int[] RobotShape;
        public static int[] RobotArmy;
        public static int[] RobotArmor;
        public static int[] RobotTurret;

        /// <summary>
        /// 骰子地图中算作普通格的事件类型
        /// </summary>
        public static List<int> DiceMapNormalType = new List<int>();

        /// <summary>
        /// 挑战副本祝福：[停留天数, 此后每天加成]…，最多 Max，当天每通关一次乘以 Down（不足 1 为 0）
        /// </summary>
        public static Fix64[] ChallengeDungeonBless = new Fix64[0];
        public static Fix64 ChallengeDungeonBlessDown;
        public static Fix64 ChallengeDungeonBlessMax;

        /// <summary>
        /// 训练营：阵营数，一次训练的时长与每轮收获的间隔（秒），抢夺次数，可转阵营次数，
        /// 各次购买抢夺次数的钻石（长度为可购买次数），幻想卡的收获加成
        /// </summary>
        public static int CastleTrainCampCampNum;
        public static int CastleTrainCampTrainTime;
        public static int CastleTrainCampHarvestTime;
        public static int CastleTrainCampSnatchTimes;
        public static int CastleTrainCampChangeCampNum;
        public static int[] CastleTrainCampBuyBattleDiamond = new int[0];
        public static Fix64 CastleTrainCampVipAddition;

        /// <summary>
        /// 家园守卫每关的奖励档（按星数）
        /// </summary>
        public static int[] HomeGuardReward;

        static CommonConfig()
        {
            Reload();
        }

        /// <summary>
        /// 读 config/CommonConfig.json，没有的键保持默认值
        /// </summary>
        public static void Reload()
        {
            if (!ConfigHelper.ExistText("CommonConfig"))
            {
                return;
            }
            JsonSerializer serializer = JsonSerializer.Create(DData.Settings);
            JObject json = JObject.Parse(ConfigHelper.GetText("CommonConfig"));
            foreach (FieldInfo field in typeof(CommonConfig).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (json.TryGetValue(field.Name, out JToken token))
                {
                    field.SetValue(null, token.ToObject(field.FieldType, serializer));
                }
            }
        }
    }
}
