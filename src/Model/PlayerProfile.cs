/*
 * Keeps a role's profile fields in the entity's data under fixed keys. The bit sets are static
 * DBits descriptors naming their key, shared by every profile rather than held per instance.
 * Scalar fields use two styles: m_Data queries with Set under short keys such as "gold", and
 * GetInt/SetInt under the property's own name. DData fields hold maps per team, per unit or per
 * faction and quality.
 */
namespace ETModel
{
    /// <summary>
    /// 角色档案：各系统的进度、开关与设置（客户端可见）
    /// </summary>
    public class PlayerProfile : DEntity
    {
        /// <summary>
        /// 已解锁的功能（UnlockConfig.Id）
        /// </summary>
        public static readonly DBits<PlayerProfile> Unlocks = new DBits<PlayerProfile>("Unlocks");

        /// <summary>
        /// 已解锁的上阵槽位（UnitSlotConfig.Id）
        /// </summary>
        public static readonly DBits<PlayerProfile> SlotUnlocks = new DBits<PlayerProfile>("SlotUnlocks");

        /// <summary>
        /// 已完成的引导（TutorialMgr 的类型键）
        /// </summary>
        public static readonly DBits<PlayerProfile> Tutorials = new DBits<PlayerProfile>("Tutorials");

        /// <summary>
        /// 战术开关（TacticsType 的位）
        /// </summary>
        public static readonly DBits<PlayerProfile> Tactics = new DBits<PlayerProfile>("Tactics");

        /// <summary>
        /// Bit set under "ShapeFetters", built with a second argument of 8, as are ThroneFetters,
        /// CollectionGroups and EngineCrystals; the other bit sets use the one-argument form.
        /// </summary>
        public static readonly DBits<PlayerProfile> ShapeFetters = new DBits<PlayerProfile>("ShapeFetters", 8);

        /// <summary>
        /// Throne fetter bits, under "ThroneFetters".
        /// </summary>
        public static readonly DBits<PlayerProfile> ThroneFetters = new DBits<PlayerProfile>("ThroneFetters", 8);

        /// <summary>
        /// Collection group bits, under "CollectionGroups".
        /// </summary>
        public static readonly DBits<PlayerProfile> CollectionGroups = new DBits<PlayerProfile>("CollectionGroups", 8);

        /// <summary>
        /// Bits under "CollectAttrFlagValue", one-argument form.
        /// </summary>
        public static readonly DBits<PlayerProfile> CollectAttrFlagValue = new DBits<PlayerProfile>("CollectAttrFlagValue");

        /// <summary>
        /// 已拥有的时装（UnitDressConfig 的存档键）
        /// </summary>
        public static readonly DBits<PlayerProfile> HaveDress = new DBits<PlayerProfile>("HaveDress");

        /// <summary>
        /// 已获得的形象道具（FigureItemConfig.Id）
        /// </summary>
        public static readonly DBits<PlayerProfile> GotFigures = new DBits<PlayerProfile>("GotFigures");

        /// <summary>
        /// Exercise bits; the reward bits below sit under a separate key, so each set can be
        /// changed on its own.
        /// </summary>
        public static readonly DBits<PlayerProfile> Exercises = new DBits<PlayerProfile>("Exercises");

        public static readonly DBits<PlayerProfile> ExerciseRewards = new DBits<PlayerProfile>("ExerciseRewards");

        /// <summary>
        /// 引擎各级镶嵌的晶体
        /// </summary>
        public static readonly DBits<PlayerProfile> EngineCrystals = new DBits<PlayerProfile>("EngineCrystals", 8);

        /// <summary>
        /// Title task bonus bits, under "TitleTaskBonus".
        /// </summary>
        public static readonly DBits<PlayerProfile> TitleTaskBonus = new DBits<PlayerProfile>("TitleTaskBonus");

        /// <summary>
        /// Currency amounts are longs under short keys, gold as "gold" and diamonds as "diamond",
        /// so stored data uses the short key and not the property name.
        /// </summary>
        public long Gold { get => this.m_Data.QueryLong("gold"); set => this.Set("gold", value); }

        public long Diamond { get => this.m_Data.QueryLong("diamond"); set => this.Set("diamond", value); }

        /// <summary>
        /// Unit experience, stored under "uexp".
        /// </summary>
        public long UnitExp { get => this.m_Data.QueryLong("uexp"); set => this.Set("uexp", value); }

        /// <summary>
        /// 万能魂石连续未出暗影英雄的次数
        /// </summary>
        public int SoulCount { get => this.m_Data.QueryInt("soul"); set => this.Set("soul", value); }

        /// <summary>
        /// 图纸召唤的心愿图纸
        /// </summary>
        public int WishShape { get => this.m_Data.QueryInt("wshape"); set => this.Set("wshape", value); }

        /// <summary>
        /// 本周遗物抽奖的保底道具；遗物抽奖进度
        /// </summary>
        public int RelicDrawItem { get => this.GetInt("RelicDrawItem"); set => this.SetInt("RelicDrawItem", value); }

        /// <summary>
        /// Relic draw progress; like RelicDrawItem and the int fields after it, it is kept by
        /// GetInt/SetInt under the property's own name.
        /// </summary>
        public int RelicDrawProg { get => this.GetInt("RelicDrawProg"); set => this.SetInt("RelicDrawProg", value); }

        /// <summary>
        /// Total levels passed, kept under "TotalPassLevel".
        /// </summary>
        public int TotalPassLevel { get => this.GetInt("TotalPassLevel"); set => this.SetInt("TotalPassLevel", value); }

        /// <summary>
        /// Current main-line chapter; LevelHelper.MaxBattleChapter gives the last main chapter from
        /// config.
        /// </summary>
        public int BattleChapter { get => this.GetInt("BattleChapter"); set => this.SetInt("BattleChapter", value); }

        /// <summary>
        /// Tower level reached.
        /// </summary>
        public int TowerLevel { get => this.GetInt("TowerLevel"); set => this.SetInt("TowerLevel", value); }

        /// <summary>
        /// Number of login days.
        /// </summary>
        public int LoginDays { get => this.GetInt("LoginDays"); set => this.SetInt("LoginDays", value); }

        /// <summary>
        /// 上次登录那天的开始时间
        /// </summary>
        public int LoginTime { get => this.GetInt("LoginTime"); set => this.SetInt("LoginTime", value); }

        /// <summary>
        /// 关闭的推送类型（按位，置位表示不推送）
        /// </summary>
        public int PushNotificationSave { get => this.GetInt("PushNotificationSave"); set => this.SetInt("PushNotificationSave", value); }

        /// <summary>
        /// Handbook level and the growth levels that follow are each plain ints under their own
        /// name.
        /// </summary>
        public int HandBookLevel { get => this.GetInt("HandBookLevel"); set => this.SetInt("HandBookLevel", value); }

        /// <summary>
        /// Collection value.
        /// </summary>
        public int CollectValue { get => this.GetInt("CollectValue"); set => this.SetInt("CollectValue", value); }

        public int ArtisanLevel { get => this.GetInt("ArtisanLevel"); set => this.SetInt("ArtisanLevel", value); }

        public int BlessLevel { get => this.GetInt("BlessLevel"); set => this.SetInt("BlessLevel", value); }

        public int EngineLevel { get => this.GetInt("EngineLevel"); set => this.SetInt("EngineLevel", value); }

        public int WorldTreeLevel { get => this.GetInt("WorldTreeLevel"); set => this.SetInt("WorldTreeLevel", value); }

        /// <summary>
        /// Mine boss type and, below, its time, both stored as ints.
        /// </summary>
        public int LodeBossType { get => this.GetInt("LodeBossType"); set => this.SetInt("LodeBossType", value); }

        public int LodeBossTime { get => this.GetInt("LodeBossTime"); set => this.SetInt("LodeBossTime", value); }

        /// <summary>
        /// Start time of the online reward, an int like the other times here.
        /// </summary>
        public int OnlineRewardStartTime { get => this.GetInt("OnlineRewardStartTime"); set => this.SetInt("OnlineRewardStartTime", value); }

        /// <summary>
        /// 战斗结果与服务器校验不符的次数
        /// </summary>
        public int CheatCount { get => this.GetInt("CheatCount"); set => this.SetInt("CheatCount", value); }

        /// <summary>
        /// Goes through the property, reading, adding and writing back: a CheatCount of 2 with
        /// AddCheatCount(1) becomes 3, and a negative count lowers it.
        /// </summary>
        public void AddCheatCount(int count) => this.CheatCount += count;

        /// <summary>
        /// 势力塔每天的挑战次数
        /// </summary>
        public int RaceBattleNum { get => this.GetInt("RaceBattleNum"); set => this.SetInt("RaceBattleNum", value); }

        /// <summary>
        /// 各队伍的堡垒技能槽：{队伍类型: [技能]}
        /// </summary>
        public DData SkillSlotsData { get => this.m_Data.QueryData("SkillSlotsData"); set => this.Set("SkillSlotsData", value); }

        /// <summary>
        /// 各队伍的收藏品技能：{队伍类型: [技能]}
        /// </summary>
        public DData CollectionSkillsData { get => this.m_Data.QueryData("CollectionSkillsData"); set => this.Set("CollectionSkillsData", value); }

        /// <summary>
        /// 单位当前穿的时装：{单位 id: 时装 id}
        /// </summary>
        public DData Dress { get => this.m_Data.QueryData("Dress"); set => this.Set("Dress", value); }

        /// <summary>
        /// 世界树欠账：{势力_品质: 数量}
        /// </summary>
        public DData WorldTreeArrears { get => this.m_Data.QueryData("WorldTreeArrears"); set => this.Set("WorldTreeArrears", value); }
    }
}
