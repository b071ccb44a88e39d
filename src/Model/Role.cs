/*
 * Holds all saved data of one account as a tree of sub-entities hung off the role. Most
 * sub-entities are created on first read, either inline with ??= or through the generic Ens
 * helper, and get this role as Domain, which lets them reach back to the role, as TeamEns does for
 * units. Daily and DailyRecords run a day check on each read. When the game day changes, that
 * check blanks the daily state and triggers the challenge dungeon daily update. Teams seeds the
 * main PVE team when the container is first made, and Team builds on it.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 角色：一个账号的全部存档数据
    /// </summary>
    public class Role : Entity
    {
        /// <summary>
        /// Account also seeds Name in the two-argument constructor.
        /// </summary>
        public string Account { get; set; }

        /// <summary>
        /// ActorId is the numeric id; Guid below holds its UID string form, and only the
        /// constructor sets the two together.
        /// </summary>
        public long ActorId { get; set; }

        /// <summary>
        /// ActorId 的字符串形式（UID）
        /// </summary>
        public string Guid { get; set; }

        public string Name { get; set; }

        public int CreateTime { get; set; }

        /// <summary>
        /// 在线时的玩家对象
        /// </summary>
        public Player Player { get; set; }

        /// <summary>
        /// Stays null until HookBattles is first read; the getter then creates the container with
        /// this role as Domain and reuses it.
        /// </summary>
        private HookBattleContainer m_HookBattles;

        /// <summary>
        /// 挂机战斗
        /// </summary>
        public HookBattleContainer HookBattles => this.m_HookBattles ??= new HookBattleContainer { Domain = this };

        /// <summary>
        /// 背包道具
        /// </summary>
        public ItemContainer Items { get; } = new ItemContainer();

        /// <summary>
        /// 本次操作获得的奖励，ExportBonus 时发给客户端并清空
        /// </summary>
        public RewardInfos Rewards { get; } = new RewardInfos();

        /// <summary>
        /// DrawInfo and Mails, like Items and Rewards, are built eagerly with the role and are not
        /// given a Domain here, unlike the lazy members.
        /// </summary>
        public DrawInfo DrawInfo { get; } = new DrawInfo();

        public DContainer<Mail> Mails { get; } = new DContainer<Mail>();

        /// <summary>
        /// Leaves Account, ActorId, Guid and Name at their defaults; sub-entities still appear on
        /// first read.
        /// </summary>
        public Role()
        {
        }

        /// <summary>
        /// Guid is derived from actorId once here, and Name starts as the account string.
        /// </summary>
        public Role(string account, long actorId)
        {
            this.Account = account;
            this.ActorId = actorId;
            this.Guid = actorId.UID();
            this.Name = account;
        }

        #region 角色自身状态与成长

        /// <summary>
        /// Created as an empty DData on first read of Other, with no Domain, since it is plain
        /// data.
        /// </summary>
        private DData m_Other;

        /// <summary>
        /// 临时与杂项数据（战斗缓存、新单位列表等）
        /// </summary>
        public DData Other => this.m_Other ??= new DData();

        private PlayerProfile m_Profile;

        /// <summary>
        /// TotalPassLevel reads and writes through Profile, so touching it creates the profile.
        /// </summary>
        public PlayerProfile Profile => this.m_Profile ??= new PlayerProfile { Domain = this };

        /// <summary>
        /// Server-only data lives in its own sub-entity, created on first read like Profile.
        /// </summary>
        private SerProfileInfo m_SerProfile;

        /// <summary>
        /// 只在服务器使用的档案
        /// </summary>
        public SerProfileInfo SerProfile => this.m_SerProfile ??= new SerProfileInfo { Domain = this };

        private RecordInfo m_Records;

        /// <summary>
        /// 永久记录
        /// </summary>
        public RecordInfo Records => this.m_Records ??= new RecordInfo { Domain = this };

        /// <summary>
        /// Read only through Daily and DailyRecords, which both run CheckDay first, so a stale day
        /// is reset before any caller sees it.
        /// </summary>
        private DailyInfo m_Daily;

        private RecordInfo m_DailyRecords;

        /// <summary>
        /// 每日状态，跨天后第一次读取时清空（连同每日记录），挑战副本做每日更新
        /// </summary>
        public DailyInfo Daily
        {
            get
            {
                // The check runs on every read, so even a long-lived online role gets its daily
                // reset at the first read after the day turns.
                this.CheckDay();
                return this.m_Daily;
            }
        }

        /// <summary>
        /// 每日记录
        /// </summary>
        public RecordInfo DailyRecords
        {
            get
            {
                this.CheckDay();
                return this.m_DailyRecords;
            }
        }

        /// <summary>
        /// Resets daily state when the stored day stamp differs from the current game day. Either
        /// getter can trigger it, and both daily objects are reset together.
        /// </summary>
        private void CheckDay()
        {
            // Both daily objects are created here rather than in their getters, so whichever
            // getter runs first, both exist and get the same reset.
            this.m_Daily ??= new DailyInfo { Domain = this };
            this.m_DailyRecords ??= new RecordInfo { Domain = this };
            // Any difference from the current game day start, forward or backward, counts as a new
            // day.
            int today = DateMgr.Game.GetDayStartTime();
            if (this.m_Daily.Time != today)
            {
                // Importing empty data blanks the daily state before the new stamps are written.
                this.m_Daily.Import(new DData());
                this.m_DailyRecords.Clear();
                // Time is written after the import so the stamp survives the reset; without it,
                // every read would wipe the day again.
                this.m_Daily.Time = today;
                // ServerDay records the server's open-day count at the moment of the reset.
                this.m_Daily.ServerDay = App.GetOpenDays();
                // Runs last, once Time already equals today. If the update reads Daily again, the
                // check finds no change and does not start another reset.
                this.ChallengeDungeonInfo.UpdateDaily();
            }
        }

        private CastleEns m_Castle;

        /// <summary>
        /// 堡垒：角色等级与经验
        /// </summary>
        public CastleEns Castle => this.m_Castle ??= new CastleEns { Domain = this };

        /// <summary>
        /// Level reads through Castle, so it creates Castle on first use and has no setter of its
        /// own.
        /// </summary>
        public int Level => this.Castle.Level;

        private ChargeInfo m_Charge;

        /// <summary>
        /// 充值：VIP 等级与各种卡
        /// </summary>
        public ChargeInfo Charge => this.m_Charge ??= new ChargeInfo { Domain = this };

        private FigureInfo m_Figure;

        /// <summary>
        /// 形象：给其他玩家看的信息
        /// </summary>
        public FigureInfo Figure => this.m_Figure ??= new FigureInfo { Domain = this };

        /// <summary>
        /// 主线已通过的关卡数
        /// </summary>
        public int TotalPassLevel { get => this.Profile.TotalPassLevel; set => this.Profile.TotalPassLevel = value; }

        /// <summary>
        /// Tasks, Activities, Themes, Shops and GiftPacks follow the same first-read creation with
        /// this role as Domain.
        /// </summary>
        private TaskInfo m_Tasks;

        public TaskInfo Tasks => this.m_Tasks ??= new TaskInfo { Domain = this };

        private ActivityContainer m_Activities;

        public ActivityContainer Activities => this.m_Activities ??= new ActivityContainer { Domain = this };

        private ThemeContainer m_Themes;

        public ThemeContainer Themes => this.m_Themes ??= new ThemeContainer { Domain = this };

        private DContainer<ShopEns> m_Shops;

        /// <summary>
        /// Shops and GiftPacks use the generic DContainer directly rather than a dedicated
        /// container class.
        /// </summary>
        public DContainer<ShopEns> Shops => this.m_Shops ??= new DContainer<ShopEns> { Domain = this };

        private DContainer<GiftPackEns> m_GiftPacks;

        /// <summary>
        /// 推出中的限时礼包
        /// </summary>
        public DContainer<GiftPackEns> GiftPacks => this.m_GiftPacks ??= new DContainer<GiftPackEns> { Domain = this };

        /// <summary>
        /// 需要同步出去的数据（DirtyAction 的位）
        /// </summary>
        public int ActionDirty { get; set; }

        /// <summary>
        /// 英雄战力排行需要更新的势力
        /// </summary>
        public readonly System.Collections.Generic.HashSet<int> HeroPowerRankDirty = new System.Collections.Generic.HashSet<int>();

        #endregion

        #region 各功能的数据

        /// <summary>
        /// Every member in this region uses the inline ??= form; each field stays null until its
        /// property is first read.
        /// </summary>
        private LodeContainer m_Lodes;

        /// <summary>
        /// 矿场
        /// </summary>
        public LodeContainer Lodes => this.m_Lodes ??= new LodeContainer { Domain = this };

        private ExploreInfo m_Explore;

        /// <summary>
        /// 探索（挂机收益）
        /// </summary>
        public ExploreInfo Explore => this.m_Explore ??= new ExploreInfo { Domain = this };

        /// <summary>
        /// SecretMapInfo, its node container and its assign container are three separate lazy
        /// members, each created on its own first read.
        /// </summary>
        private SecretMapInfo m_SecretMapInfo;

        /// <summary>
        /// 秘境
        /// </summary>
        public SecretMapInfo SecretMapInfo => this.m_SecretMapInfo ??= new SecretMapInfo { Domain = this };

        private DContainer<SecretMapNodeEns> m_SecretMapNodeContainer;

        /// <summary>
        /// 秘境节点
        /// </summary>
        public DContainer<SecretMapNodeEns> SecretMapNodeContainer => this.m_SecretMapNodeContainer ??= new DContainer<SecretMapNodeEns> { Domain = this };

        private DContainer<SecretMapAssignEns> m_SecretMapAssignContainer;

        /// <summary>
        /// 秘境派遣
        /// </summary>
        public DContainer<SecretMapAssignEns> SecretMapAssignContainer => this.m_SecretMapAssignContainer ??= new DContainer<SecretMapAssignEns> { Domain = this };

        private LadderInfo m_LadderInfo;

        /// <summary>
        /// 天梯
        /// </summary>
        public LadderInfo LadderInfo => this.m_LadderInfo ??= new LadderInfo { Domain = this };

        private ZoneCupInfo m_ZoneCup;

        /// <summary>
        /// 区服杯赛
        /// </summary>
        public ZoneCupInfo ZoneCup => this.m_ZoneCup ??= new ZoneCupInfo { Domain = this };

        private HolyVaultInfo m_HolyVaultInfo;

        /// <summary>
        /// 圣物宝库
        /// </summary>
        public HolyVaultInfo HolyVaultInfo => this.m_HolyVaultInfo ??= new HolyVaultInfo { Domain = this };

        private GodFallInfo m_GodFallInfo;

        /// <summary>
        /// 神之陨落
        /// </summary>
        public GodFallInfo GodFallInfo => this.m_GodFallInfo ??= new GodFallInfo { Domain = this };

        private PowerChipInfo m_PowerChip;

        /// <summary>
        /// 能量芯片
        /// </summary>
        public PowerChipInfo PowerChip => this.m_PowerChip ??= new PowerChipInfo { Domain = this };

        private DContainer<DroneEns> m_DroneContainer;

        /// <summary>
        /// 无人机
        /// </summary>
        public DContainer<DroneEns> DroneContainer => this.m_DroneContainer ??= new DContainer<DroneEns> { Domain = this };

        private LegionInfo m_Legion;

        /// <summary>
        /// 军团
        /// </summary>
        public LegionInfo Legion => this.m_Legion ??= new LegionInfo { Domain = this };

        private DiamondAdventureInfo m_DiamondAdventure;

        /// <summary>
        /// 钻石大冒险
        /// </summary>
        public DiamondAdventureInfo DiamondAdventure => this.m_DiamondAdventure ??= new DiamondAdventureInfo { Domain = this };

        private DiceMapInfo m_DiceMapInfo;

        /// <summary>
        /// 骰子地图
        /// </summary>
        public DiceMapInfo DiceMapInfo => this.m_DiceMapInfo ??= new DiceMapInfo { Domain = this };

        /// <summary>
        /// DiceMapNodeContainer and TrialNodeContainer are dedicated container types, while the
        /// secret map nodes use the generic DContainer.
        /// </summary>
        private DiceMapNodeContainer m_DiceMapNodeContainer;

        /// <summary>
        /// 骰子地图节点
        /// </summary>
        public DiceMapNodeContainer DiceMapNodeContainer => this.m_DiceMapNodeContainer ??= new DiceMapNodeContainer { Domain = this };

        private EngineTalentInfo m_EngineTalentInfo;

        /// <summary>
        /// 引擎天赋
        /// </summary>
        public EngineTalentInfo EngineTalentInfo => this.m_EngineTalentInfo ??= new EngineTalentInfo { Domain = this };

        private FishingInfo m_FishingInfo;

        /// <summary>
        /// 钓鱼
        /// </summary>
        public FishingInfo FishingInfo => this.m_FishingInfo ??= new FishingInfo { Domain = this };

        private DContainer<FishEns> m_Fishs;

        /// <summary>
        /// 鱼
        /// </summary>
        public DContainer<FishEns> Fishs => this.m_Fishs ??= new DContainer<FishEns> { Domain = this };

        private GloryJourneyInfo m_GloryJourneyInfo;

        /// <summary>
        /// 荣耀之旅
        /// </summary>
        public GloryJourneyInfo GloryJourneyInfo => this.m_GloryJourneyInfo ??= new GloryJourneyInfo { Domain = this };

        private JobTrialInfo m_JobTrialInfo;

        /// <summary>
        /// 职业试炼
        /// </summary>
        public JobTrialInfo JobTrialInfo => this.m_JobTrialInfo ??= new JobTrialInfo { Domain = this };

        private MazeInfo m_MazeInfo;

        /// <summary>
        /// 迷宫
        /// </summary>
        public MazeInfo MazeInfo => this.m_MazeInfo ??= new MazeInfo { Domain = this };

        private RewardBoardInfo m_RewardBoard;

        /// <summary>
        /// 悬赏板
        /// </summary>
        public RewardBoardInfo RewardBoard => this.m_RewardBoard ??= new RewardBoardInfo { Domain = this };

        private TrialInfo m_Trial;

        /// <summary>
        /// 试炼山谷
        /// </summary>
        public TrialInfo Trial => this.m_Trial ??= new TrialInfo { Domain = this };

        private TrialNodeContainer m_TrialNodeContainer;

        /// <summary>
        /// 试炼节点
        /// </summary>
        public TrialNodeContainer TrialNodeContainer => this.m_TrialNodeContainer ??= new TrialNodeContainer { Domain = this };

        private TrialTowerInfo m_TrialTowerInfo;

        /// <summary>
        /// 试炼塔
        /// </summary>
        public TrialTowerInfo TrialTowerInfo => this.m_TrialTowerInfo ??= new TrialTowerInfo { Domain = this };

        private TohnoInfo m_TohnoInfo;

        /// <summary>
        /// 远野塔
        /// </summary>
        public TohnoInfo TohnoInfo => this.m_TohnoInfo ??= new TohnoInfo { Domain = this };

        private AppellationInfo m_Appellation;

        /// <summary>
        /// 称号
        /// </summary>
        public AppellationInfo Appellation => this.m_Appellation ??= new AppellationInfo { Domain = this };

        /// <summary>
        /// ChallengeDungeonInfo is also reached from CheckDay, so a day change creates it if it
        /// does not exist yet.
        /// </summary>
        private ChallengeDungeonInfo m_ChallengeDungeonInfo;

        /// <summary>
        /// 挑战副本
        /// </summary>
        public ChallengeDungeonInfo ChallengeDungeonInfo => this.m_ChallengeDungeonInfo ??= new ChallengeDungeonInfo { Domain = this };

        private CastlePeakInfo m_CastlePeakInfo;

        /// <summary>
        /// 堡垒巅峰
        /// </summary>
        public CastlePeakInfo CastlePeakInfo => this.m_CastlePeakInfo ??= new CastlePeakInfo { Domain = this };

        private CastleTrainCampInfo m_CastleTrainCampInfo;

        /// <summary>
        /// 堡垒训练营
        /// </summary>
        public CastleTrainCampInfo CastleTrainCampInfo => this.m_CastleTrainCampInfo ??= new CastleTrainCampInfo { Domain = this };

        #endregion

        #region 单位、队伍与养成

        /// <summary>
        /// Backing fields for this region, filled by Ens on first read. m_Teams is filled by the
        /// Teams getter instead, so that it can also seed the main team.
        /// </summary>
        private UnitContainer m_UnitContainer;
        private SpecialUnitContainer m_SpecialUnit;
        private TeamContainer m_Teams;
        private EquipContainer m_Equips;
        private DContainer<HeroEquipEns> m_HeroEquips;
        private DContainer<EmblemEns> m_Emblems;
        private DContainer<HolyItemEns> m_HolyItems;
        private DContainer<ThroneEns> m_Thrones;
        private DContainer<CollectionEns> m_Collections;
        private ProfitData m_ProfitData;
        private ResonanceInfo m_ResonanceInfo;
        private CultivateData m_CultivateData;
        private ShapeContainer m_ShapeContainer;
        private RelicContainer m_Relics;
        private ZodiacContainer m_Zodiac;
        private HeroSpiritContainer m_HeroSpiritContainer;
        private CollectionSteleInfo m_CollectionStele;
        private HeroSpiritInfo m_HeroSpiritInfo;

        /// <summary>
        /// Ens returns the stored field, creating it first if it is null, so every read after the
        /// first gets the same object.
        /// </summary>
        public UnitContainer UnitContainer => this.Ens(ref this.m_UnitContainer);

        public SpecialUnitContainer SpecialUnit => this.Ens(ref this.m_SpecialUnit);

        /// <summary>
        /// Builds a new CacheUnits over this role on every read; nothing is stored.
        /// </summary>
        public CacheUnits CacheUnits => new CacheUnits(this);

        /// <summary>
        /// 队伍；主队伍（MainPVE）总是存在
        /// </summary>
        public TeamContainer Teams
        {
            get
            {
                // The MainPVE team is added only when the container is created, keyed by the team
                // type's integer value as a string. An existing container is returned unchanged,
                // so a MainPVE team removed later is not restored here.
                if (this.m_Teams == null)
                {
                    // Ens assigns the field through the ref before New runs, so the team is added
                    // to the stored container.
                    this.Ens(ref this.m_Teams);
                    this.m_Teams.New(((int)TeamType.MainPVE).ToString(), null);
                }
                return this.m_Teams;
            }
        }

        public EquipContainer Equips => this.Ens(ref this.m_Equips);

        public DContainer<HeroEquipEns> HeroEquips => this.Ens(ref this.m_HeroEquips);

        public DContainer<EmblemEns> Emblems => this.Ens(ref this.m_Emblems);

        public DContainer<HolyItemEns> HolyItems => this.Ens(ref this.m_HolyItems);

        public DContainer<ThroneEns> Thrones => this.Ens(ref this.m_Thrones);

        public DContainer<CollectionEns> Collections => this.Ens(ref this.m_Collections);

        public ProfitData ProfitData => this.Ens(ref this.m_ProfitData);

        public ResonanceInfo ResonanceInfo => this.Ens(ref this.m_ResonanceInfo);

        public CultivateData CultivateData => this.Ens(ref this.m_CultivateData);

        public ShapeContainer ShapeContainer => this.Ens(ref this.m_ShapeContainer);

        public RelicContainer Relics => this.Ens(ref this.m_Relics);

        public ZodiacContainer Zodiac => this.Ens(ref this.m_Zodiac);

        public HeroSpiritContainer HeroSpiritContainer => this.Ens(ref this.m_HeroSpiritContainer);

        public CollectionSteleInfo CollectionStele => this.Ens(ref this.m_CollectionStele);

        public HeroSpiritInfo HeroSpiritInfo => this.Ens(ref this.m_HeroSpiritInfo);

        /// <summary>
        /// 历史最高队伍战力
        /// </summary>
        public long MaxPower { get; set; }

        /// <summary>
        /// 主队伍（MainPVE）：它的战力是角色的队伍战力
        /// </summary>
        public TeamEns Team => this.GetTeam(TeamType.MainPVE);

        /// <summary>
        /// 队伍战力超过历史最高时记下
        /// </summary>
        public void SetMaxPower(long power)
        {
            // Only a strictly higher value replaces the record. With MaxPower 1000, power 900
            // keeps 1000 and power 1200 sets 1200.
            if (power > this.MaxPower)
            {
                this.MaxPower = power;
            }
        }

        /// <summary>
        /// Generic lazy creator: when the referenced field is null, it builds T with this role as
        /// Domain, writes it back through the ref and returns it. T must be a DEntity with a
        /// parameterless constructor.
        /// </summary>
        private T Ens<T>(ref T field) where T : DEntity, new()
        {
            return field ??= new T { Domain = this };
        }

        /// <summary>
        /// Home guard and hero poetry data also go through Ens, like the region above.
        /// </summary>
        private HomeGuardInfo m_HomeGuardInfo;

        /// <summary>
        /// 家园守卫
        /// </summary>
        public HomeGuardInfo HomeGuardInfo => this.Ens(ref this.m_HomeGuardInfo);

        private HeroPoetryInfo m_HeroPoetryInfo;

        /// <summary>
        /// 英雄史诗
        /// </summary>
        public HeroPoetryInfo HeroPoetryInfo => this.Ens(ref this.m_HeroPoetryInfo);

        /// <summary>
        /// 角色杂项数据的刷新通知（AddExtraMessage(UpdateType.Set, …) 的 value）
        /// </summary>
        public static class ExtraMessageType
        {
            /// <summary>
            /// Codes 1 to 5 are distinct; a new kind needs an unused number.
            /// </summary>
            public const int MysteryNum = 1;
            public const int ZodiacStarCount = 2;
            public const int ArtifactNum = 3;
            public const int VIPChange = 4;
            public const int HeroSpiritNum = 5;
        }

        #endregion
    }
}
