namespace ETModel
{
    /// <summary>
    /// 玩家：在线角色的会话对象，数据都在 Role 上
    /// </summary>
    public class Player : Entity
    {
        public Role Role { get; set; }

        public bool IsConnected { get; set; }

        public long ActorId => this.Role.ActorId;

        public string Guid => this.Role.Guid;

        public string Name => this.Role.Name;

        public PlayerProfile Profile => this.Role.Profile;

        public DrawInfo DrawInfo => this.Role.DrawInfo;

        #region 单位、队伍与养成（数据在 Role 上）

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

        public long MaxPower => this.Role.MaxPower;

        public PowerChipInfo PowerChip => this.Role.PowerChip;

        public CollectionSteleInfo CollectionStele => this.Role.CollectionStele;

        #endregion
    }
}
