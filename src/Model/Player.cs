/*
 * Wraps an online role: nearly every property forwards to Role, so Role must be set before any of
 * them is read. The player itself holds only the connection flag, NextExp and the Messages list.
 * SendMessage, AddExtraMessage and Horn each append one DData of a different shape ({id, args},
 * {extra, value}, {horn, args}) for the client to read later.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩家：在线角色的会话对象，数据都在 Role 上
    /// </summary>
    public class Player : Entity
    {
        /// <summary>
        /// The role holding all persistent state; it can be replaced, and every forwarding property
        /// reads whichever role is current.
        /// </summary>
        public Role Role { get; set; }

        /// <summary>
        /// Connection flag kept on the player itself, not on the role.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// ActorId, Guid and Name come from the role, so they change when the role is swapped.
        /// </summary>
        public long ActorId => this.Role.ActorId;

        public string Guid => this.Role.Guid;

        public string Name => this.Role.Name;

        #region 角色状态（都在 Role 上）

        /// <summary>
        /// Each of these reads the role's member on every access; nothing is cached on the player.
        /// </summary>
        public PlayerProfile Profile => this.Role.Profile;

        public DData Other => this.Role.Other;

        public DailyInfo Daily => this.Role.Daily;

        public CastleEns Castle => this.Role.Castle;

        public int Level => this.Role.Level;

        public ChargeInfo Charge => this.Role.Charge;

        public FigureInfo Figure => this.Role.Figure;

        public DContainer<ShopEns> Shops => this.Role.Shops;

        public LodeContainer Lodes => this.Role.Lodes;

        public ExploreInfo ExploreInfo => this.Role.Explore;

        public SecretMapInfo SecretMapInfo => this.Role.SecretMapInfo;

        public DContainer<SecretMapNodeEns> SecretMapNodeContainer => this.Role.SecretMapNodeContainer;

        public DContainer<SecretMapAssignEns> SecretMapAssignContainer => this.Role.SecretMapAssignContainer;

        public LegionInfo Legion => this.Role.Legion;

        public DiamondAdventureInfo DiamondAdventure => this.Role.DiamondAdventure;

        public DiceMapInfo DiceMapInfo => this.Role.DiceMapInfo;

        public DiceMapNodeContainer DiceMapNodeContainer => this.Role.DiceMapNodeContainer;

        public EngineTalentInfo EngineTalentInfo => this.Role.EngineTalentInfo;

        public FishingInfo FishingInfo => this.Role.FishingInfo;

        public DContainer<FishEns> Fishs => this.Role.Fishs;

        public GloryJourneyInfo GloryJourneyInfo => this.Role.GloryJourneyInfo;

        public JobTrialInfo JobTrialInfo => this.Role.JobTrialInfo;

        public MazeInfo MazeInfo => this.Role.MazeInfo;

        public RewardBoardInfo RewardBoard => this.Role.RewardBoard;

        public TrialInfo Trial => this.Role.Trial;

        public TrialNodeContainer TrialNodeContainer => this.Role.TrialNodeContainer;

        public TrialTowerInfo TrialTowerInfo => this.Role.TrialTowerInfo;

        public TohnoInfo TohnoInfo => this.Role.TohnoInfo;

        public AppellationInfo Appellation => this.Role.Appellation;

        public CastlePeakInfo CastlePeakInfo => this.Role.CastlePeakInfo;

        public CastleTrainCampInfo CastleTrainCampInfo => this.Role.CastleTrainCampInfo;

        public TaskInfo TaskInfo => this.Role.Tasks;

        public HomeGuardInfo HomeGuardInfo => this.Role.HomeGuardInfo;

        public int TotalPassLevel => this.Role.TotalPassLevel;

        /// <summary>
        /// Icon, Frame and Title go one step further into Role.Figure, so Figure must also be
        /// present.
        /// </summary>
        public int Icon => this.Role.Figure.Icon;

        public int Frame => this.Role.Figure.Frame;

        public int Title => this.Role.Figure.Title;

        /// <summary>
        /// 升到下一级所需经验（上线与升级时由 RefreshNextExp 计算）
        /// </summary>
        public long NextExp { get; set; }

        #endregion

        /// <summary>
        /// DrawInfo also forwards to the role, like the properties in the regions.
        /// </summary>
        public DrawInfo DrawInfo => this.Role.DrawInfo;

        /// <summary>
        /// 发给客户端、待客户端读取的消息
        /// </summary>
        public readonly List<DData> Messages = new List<DData>();

        /// <summary>
        /// 发给客户端一条消息
        /// </summary>
        public void SendMessage(int msgId, DData args)
        {
            // Entry shape {"id": msgId, "args": args}; entries stay in the order they were added.
            this.Messages.Add(new DData("id", msgId, "args", args));
        }

        /// <summary>
        /// 通知客户端刷新某项数据（type 为数据种类，value 为实例 id 等）
        /// </summary>
        public void AddExtraMessage(int type, long value = 0)
        {
            // Entry shape {"extra": type, "value": value}; AddExtraMessage(MsgType.HeroData,
            // unitIid) asks the client to refresh that one hero, and value defaults to 0.
            this.Messages.Add(new DData("extra", type, "value", value));
        }

        /// <summary>
        /// 给这个玩家的跑马灯
        /// </summary>
        public void Horn(int type, params object[] args)
        {
            // The args array itself is stored under "args"; Horn(3, "name", 10) records type 3 and
            // both arguments.
            this.Messages.Add(new DData("horn", type, "args", args));
        }

        #region 单位、队伍与养成（数据在 Role 上）

        /// <summary>
        /// Unit, team, equipment and growth containers are likewise read from the role on each
        /// access.
        /// </summary>
        public UnitContainer UnitContainer => this.Role.UnitContainer;

        public SpecialUnitContainer SpecialUnit => this.Role.SpecialUnit;

        public TeamContainer TeamContainer => this.Role.Teams;

        public EquipContainer Equips => this.Role.Equips;

        public DContainer<HeroEquipEns> HeroEquips => this.Role.HeroEquips;

        public DContainer<EmblemEns> Emblems => this.Role.Emblems;

        public DContainer<HolyItemEns> HolyItems => this.Role.HolyItems;

        public DContainer<ThroneEns> Thrones => this.Role.Thrones;

        public DContainer<CollectionEns> Collections => this.Role.Collections;

        public ResonanceInfo ResonanceInfo => this.Role.ResonanceInfo;

        public ShapeContainer ShapeContainer => this.Role.ShapeContainer;

        public RelicContainer Relics => this.Role.Relics;

        public ZodiacContainer Zodiac => this.Role.Zodiac;

        public HeroSpiritContainer HeroSpiritContainer => this.Role.HeroSpiritContainer;

        /// <summary>
        /// Maximum power as the role reports it.
        /// </summary>
        public long MaxPower => this.Role.MaxPower;

        public PowerChipInfo PowerChip => this.Role.PowerChip;

        public CollectionSteleInfo CollectionStele => this.Role.CollectionStele;

        public HeroSpiritInfo HeroSpiritInfo => this.Role.HeroSpiritInfo;

        #endregion
    }
}
