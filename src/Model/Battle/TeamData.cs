/*
 * Holds one side of a battle: unit data per slot, a team attribute group bound to a team
 * BattleData, and the SubUnits spawned from that data. Awake copies each slot entry into a
 * BattleUnitData and records its slot by unit IID; Spawn must follow before hp and count queries,
 * which read only spawned units. Static helpers copy a team snapshot as a robot team and rescale
 * its power.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗中的一支队伍：槽位上的单位数据、队伍属性组、出生后的单位。
    /// 槽位 = 排*100+列（101-310）；10000 为城堡
    /// </summary>
    public class TeamData : Entity
    {
        /// <summary>
        /// Lies outside 100–399, so GetFloor and GetColumn return 0 for the castle.
        /// </summary>
        public const int CastleSlot = 10000;

        public BaseBattleField BattleField { get; private set; }

        public BattleCamp BattleCamp { get; private set; }

        public DData Data { get; private set; }

        public AttrGroups Groups { get; private set; }

        public BattleData BattleData { get; private set; }

        public event Action<string, PropertyValue> OnGroupChgAction;

        public readonly List<UnitData> UnitDatas = new List<UnitData>();

        public readonly List<SubUnit> Units = new List<SubUnit>();

        /// <summary>
        /// Unit IID to slot, filled in Awake and read by GetSlot.
        /// </summary>
        private readonly Dictionary<long, int> m_Slots = new Dictionary<long, int>();

        public BattleType BattleType => this.BattleField?.BattleType ?? BattleType.None;

        public bool IsRobot => this.Data.QueryBoolean("IsRobot");

        public int Shape => this.Data.QueryInt("Shape");

        public string CastleModel => this.Data.QueryString("CastleModel");

        public UnitData Castle => this.GetUnitBySlot(CastleSlot);

        /// <summary>
        /// 队伍快照的战力
        /// </summary>
        public static long GetTempTeamPower(DData teamDb) => teamDb.GetTempTeamPower();

        /// <summary>
        /// 照 baseTeam 复制的机器人队伍：新的 ActorId，队伍加成 plus
        /// </summary>
        public static DData CreateRefRobotTeam(long actorId, DData baseTeam, Fix64 plus)
        {
            // Works on a copy, so baseTeam is left unchanged.
            DData teamDb = baseTeam.CopyData();
            teamDb.SetLong("ActorId", actorId);
            teamDb.SetBoolean("IsRobot", true);
            teamDb.PlusFix64("TeamPlus", plus);
            return teamDb;
        }

        /// <summary>
        /// 把快照各单位的战力按比例调到总和为 target，返回调整后的队伍战力
        /// </summary>
        public static long GetTempTeamPower2Target(DData teamDb, long target)
        {
            long power = teamDb.GetTempTeamPower();
            // Slots come from the nested team entry when present, else from the root.
            List<DData> slotInfos = (teamDb.QueryData("team") ?? teamDb).QueryDataList("SlotInfos");
            // Without power or slots the power is returned unchanged, which also avoids dividing
            // by zero.
            if (power <= 0 || slotInfos == null)
            {
                return power;
            }
            foreach (DData slot in slotInfos)
            {
                // Example: power 1000, target 1500, slots 600 and 400 become 900 and 600. Each
                // slot truncates, so 333, 333, 334 with target 500 become 166, 166, 167, summing
                // to 499.
                slot.SetLong("Power", slot.QueryLong("Power") * target / power);
            }
            return teamDb.GetTempTeamPower();
        }

        public void Awake(BaseBattleField battleField, BattleCamp camp, DData data)
        {
            this.BattleField = battleField;
            this.BattleCamp = camp;
            this.Data = data;
            // The lambda reads OnGroupChgAction at call time, so handlers added after Awake are
            // still notified.
            this.Groups = AttrGroups.Create((key, value) => this.OnGroupChgAction?.Invoke(key, value), false);
            this.BattleData = BattleData.Create(null, false);
            this.BattleData.BindAttribGroup(this.Groups);
            // Missing SlotInfos yields a team with no units.
            List<DData> slots = data.QueryDataList("SlotInfos") ?? new List<DData>();
            foreach (DData slot in slots)
            {
                // Each slot is copied so the source team data stays untouched; a zero IID gets a
                // fresh battle id before it keys m_Slots.
                DData unitDb = slot.CopyData();
                if (unitDb.QueryLong("IID") == 0)
                {
                    unitDb.SetLong("IID", battleField.IDGenerater.Get());
                }
                this.m_Slots[unitDb.QueryLong("IID")] = unitDb.QueryInt("Slot");
                this.UnitDatas.Add(UnitData.Create<BattleUnitData>(this, this, unitDb));
            }
        }

        public int GetSlot(UnitData unitData)
        {
            // 0 when the unit has no Cfg or its IID was not recorded.
            return unitData.Cfg != null && this.m_Slots.TryGetValue(unitData.UnitIID, out int slot) ? slot : 0;
        }

        public int GetFloor(UnitData unitData)
        {
            int slot = this.GetSlot(unitData);
            // Example: slot 207 gives floor 2 and column 7; slot 10000 or 0 gives 0 for both.
            return slot >= 100 && slot < 400 ? slot / 100 : 0;
        }

        public int GetColumn(UnitData unitData)
        {
            int slot = this.GetSlot(unitData);
            return slot >= 100 && slot < 400 ? slot % 100 : 0;
        }

        public UnitData GetUnitBySlot(int slot)
        {
            // First match only; asking for slot 0 returns the first unit whose slot lookup failed.
            return this.UnitDatas.Find(u => this.GetSlot(u) == slot);
        }

        /// <summary>
        /// 队伍统一指定的基础属性（BaseAttrs）写入单位基础组
        /// </summary>
        public void RefreshBattleUnitBaseAttr(UnitData unitData)
        {
            DData attrs = this.Data.QueryData("BaseAttrs");
            if (attrs == null)
            {
                return;
            }
            // Every key in BaseAttrs overrides the unit's attr of that name, read as Fix64.
            foreach (KeyValuePair<string, object> pair in attrs)
            {
                unitData.BattleData.SetSpecialAttr(pair.Key, attrs.QueryFix64(pair.Key));
            }
        }

        /// <summary>
        /// 队伍有血单位的当前与最大血量
        /// </summary>
        public (long, long) GetHp()
        {
            long cur = 0;
            long max = 0;
            foreach (SubUnit unit in this.Units)
            {
                // Example: two units of max 100, one dead and one at 40, give (40, 200); dead
                // units still add their max.
                if (unit.UnitData.IsCastle || !unit.UnitData.ExistHp)
                {
                    continue;
                }
                cur += unit.IsDie ? 0 : unit.LifeComponent.CurHp;
                max += unit.MaxHp;
            }
            return (cur, max);
        }

        public int GetBattleHerosCount(bool includeDie = false) => this.Count(u => u.UnitData.IsHero, includeDie);

        public int GetBattleGuardsCount() => this.Count(u => u.IsGuard, false);

        public int GetBattleLeadersCount() => this.Count(u => u.UnitData.IsCharger, false);

        /// <summary>
        /// 有存活的装甲（装甲在时英灵不能被选中）
        /// </summary>
        public bool ExistBattleBottom() => this.Count(u => u.IsArmor, false) > 0;

        private int Count(Predicate<SubUnit> match, bool includeDie)
        {
            // Only spawned Units are counted, and dead ones only with includeDie.
            return this.Units.FindAll(u => match(u) && (includeDie || !u.IsDie)).Count;
        }

        /// <summary>
        /// 各槽位单位出生：我方在左向右，敌方在右向左；列决定前后，排决定所在行
        /// </summary>
        public void Spawn()
        {
            int index = 0;
            foreach (UnitData unitData in this.UnitDatas)
            {
                int column = unitData.Column;
                // Example: column 3 puts a player unit at x -3 and an enemy at EnemyStartX + 3.
                Fix64 x = this.BattleCamp == BattleCamp.Player ? -(Fix64)column : MapComponent.EnemyStartX + column;
                // The row comes from one running index across all units, wrapped by the max rows
                // of the unit's site.
                Fix64 y = SingleComponent<MapComponent>.Instance.GetLoadY(index % SingleComponent<MapComponent>.Instance.GetMaxRow(unitData.Site), unitData.IsLand, this.BattleField);
                this.Units.Add(SubUnit.Create(this, unitData, new Fix3(x, y, Fix64.zero)));
                ++index;
            }
        }

        protected override void OnDisposed()
        {
            foreach (UnitData unitData in this.UnitDatas)
            {
                // UnitDatas are owned and disposed here; SubUnits are only dropped from the list.
                unitData.Dispose();
            }
            this.UnitDatas.Clear();
            this.Units.Clear();
            this.Groups?.Dispose();
            this.BattleData?.Dispose();
            this.OnGroupChgAction = null;
        }
    }
}
