using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 角色：一个账号的全部存档数据
    /// </summary>
    public class Role : Entity
    {
        public string Account { get; set; }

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

        private HookBattleContainer m_HookBattles;

        /// <summary>
        /// 挂机战斗
        /// </summary>
        public HookBattleContainer HookBattles => this.m_HookBattles ??= new HookBattleContainer { Domain = this };
        public PlayerProfile Profile { get; } = new PlayerProfile();

        /// <summary>
        /// 背包道具
        /// </summary>
        public ItemContainer Items { get; } = new ItemContainer();

        /// <summary>
        /// 本次操作获得的奖励，ExportBonus 时发给客户端并清空
        /// </summary>
        public RewardInfos Rewards { get; } = new RewardInfos();

        public DrawInfo DrawInfo { get; } = new DrawInfo();

        public DContainer<Mail> Mails { get; } = new DContainer<Mail>();

        /// <summary>
        /// 推出中的限时礼包
        /// </summary>
        public DContainer<GiftPackEns> GiftPacks { get; } = new DContainer<GiftPackEns>();

        public Role()
        {
        }

        public Role(string account, long actorId)
        {
            this.Account = account;
            this.ActorId = actorId;
            this.Guid = actorId.UID();
            this.Name = account;
        }

        #region 单位、队伍与养成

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
        private PowerChipInfo m_PowerChip;
        private CollectionSteleInfo m_CollectionStele;

        public UnitContainer UnitContainer => this.Ens(ref this.m_UnitContainer);

        public SpecialUnitContainer SpecialUnit => this.Ens(ref this.m_SpecialUnit);

        public CacheUnits CacheUnits => new CacheUnits(this);

        /// <summary>
        /// 队伍；主队伍（MainPVE）总是存在
        /// </summary>
        public TeamContainer Teams
        {
            get
            {
                if (this.m_Teams == null)
                {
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

        public PowerChipInfo PowerChip => this.Ens(ref this.m_PowerChip);

        public CollectionSteleInfo CollectionStele => this.Ens(ref this.m_CollectionStele);

        /// <summary>
        /// 历史最高队伍战力
        /// </summary>
        public long MaxPower { get; set; }

        private T Ens<T>(ref T field) where T : DEntity, new()
        {
            return field ??= new T { Domain = this };
        }

        #endregion
    }
}
