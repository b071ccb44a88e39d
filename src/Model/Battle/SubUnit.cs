/*
 * Represents one battlefield unit. Create links it to its UnitData, adds life, bar, buff and skill
 * components and registers it with the battle's unit list; Init (re)sets position and full health
 * for spawn or revive. Damage passes through shields to life, records statistics through
 * DamageCount, and at zero hp calls ForceDead, which marks death once, notifies listeners and asks
 * the battlefield to check for the end of battle. Selection blocking and AI suspension are
 * counters, so nested callers each undo their own increment.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战场上的一个单位：位置、生命、Buff、技能、行为（Logic 上的 AI 等组件）与战斗统计
    /// </summary>
    public class SubUnit : Entity
    {
        public UnitData UnitData { get; private set; }

        public BaseBattleField BattleField { get; private set; }

        public Entity Logic { get; private set; }

        public SkillComponent SkillComponent { get; private set; }

        public BuffComponent BuffComponent { get; private set; }

        public LifeComponent LifeComponent { get; private set; }

        public BarComponent BarComponent { get; private set; }

        /// <summary>
        /// Totals filled by DamageCount; Init resets only IsDie, so totals carry over a revive.
        /// </summary>
        public DamageInfo Stat { get; } = new DamageInfo();

        /// <summary>
        /// Raised from ForceDead once per death; cleared on dispose.
        /// </summary>
        public event Action OnDead;

        public Fix3 Position;

        public bool IsDie { get; private set; }

        public bool InRelive { get; set; }

        public int MaxHp { get; private set; }

        /// <summary>
        /// Selectable only while zero: AddCanSelect adds one, ReleaseCanSelect subtracts, Init
        /// resets to zero.
        /// </summary>
        private int m_UnselectCount;

        /// <summary>
        /// Nesting depth of custom behaviour; unlike m_UnselectCount, Init does not reset it.
        /// </summary>
        private int m_CustomAICount;

        public BattleData BattleData => this.UnitData.BattleData;

        public CharacterAttr UnitAttr => this.UnitData.UnitAttr;

        public TeamData TeamData => this.UnitData.TeamData;

        public UnitConfig RefData => this.UnitData.RefData;

        public int UnitId => this.UnitData.UnitId;

        public UnitType UnitType => this.RefData.UnitType;

        public bool IsEnemy => this.UnitData.IsEnemy;

        public bool IsSummon => this.UnitData.IsSummon;

        public long MasterID => this.UnitData.MasterID;

        public bool IsCastleTarget => this.UnitData.IsCastleTarget;

        /// <summary>
        /// 朝向：我方向右为 1，敌方向左为 -1
        /// </summary>
        public Fix64 Forward => this.UnitData.RealCamp == BattleCamp.Player ? Fix64.one : Fix64._one;

        public RandomX Random => this.BattleField.BattleInfo.FightRandom;

        /// <summary>
        /// Null when there is no team data or the team has no unit in the castle slot;
        /// castle.SubUnit stays null until that unit is created.
        /// </summary>
        public SubUnit Castle
        {
            get
            {
                UnitData castle = this.TeamData?.Castle;
                return castle == null ? null : castle.SubUnit;
            }
        }

        public BattleCamp BattleCamp => this.UnitData.BattleCamp;

        public BattleCamp EnemyCamp => this.UnitData.EnemyCamp;

        public BattleCamp RealCamp => this.UnitData.RealCamp;

        public BattleCamp GetBattleCamp(bool isEnemy) => isEnemy ? this.EnemyCamp : this.BattleCamp;

        public BattleUnitData BattleUnitData => this.UnitData as BattleUnitData;

        public bool IsGuard => this.UnitData.IsGuard;

        public bool IsBoss => this.UnitData.IsBoss;

        public bool IsCastle => this.UnitData.IsCastle;

        public bool IsArmor => this.UnitData.IsArmor;

        public int Hp => this.LifeComponent.CurHp;

        /// <summary>
        /// Example: Hp 30 of MaxHp 120 gives 0.25; MaxHp 0 gives 0 instead of dividing by zero.
        /// </summary>
        public Fix64 HpPercent => this.MaxHp > 0 ? (Fix64)this.Hp / this.MaxHp : Fix64.zero;

        public string Id2Key => this.Id.ToString();

        public UnitState UnitState { get; private set; }

        public bool FlipX { get; private set; }

        public SpineBone SpineBone => this.Logic?.GetComponent<SpineBone>();

        /// <summary>
        /// Damage this unit dealt per target id, written by the target's DamageCount for the direct
        /// attacker, not its master.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<long, int> m_DamageEx = new System.Collections.Generic.Dictionary<long, int>();

        /// <summary>
        /// 对该目标造成的伤害
        /// </summary>
        public int GetDamageEx(long targetId) => this.m_DamageEx.TryGetValue(targetId, out int damage) ? damage : 0;

        public void SetFlipX(bool flipX)
        {
            this.FlipX = flipX;
        }

        /// <summary>
        /// 动作时长（秒）：单位配置 Other.AnimTime 中的该动作
        /// </summary>
        public float GetAnimTime(string anim)
        {
            // Missing AnimTime data or a missing entry gives 0.
            return this.RefData.Other.QueryData("AnimTime")?.QueryFloat(anim) ?? 0;
        }

        /// <summary>
        /// 切换动作状态；onEnd 在该动作播完时执行
        /// </summary>
        public void SetUnitState(UnitState state, Action onEnd = null)
        {
            this.UnitState = state;
            if (onEnd != null)
            {
                // The callback is due at the current fixed time plus the animation length in
                // milliseconds; the state's enum name is the config key, and with no length it is
                // due at once.
                this.BattleField.FrameTimer.Delay(this.BattleField.FrameTimer.FixedMSTime + this.GetAnimTime(state.ToString()).MilliSec(), onEnd);
            }
        }

        public bool CanSelect => !this.IsDie && this.m_UnselectCount == 0;

        public bool InCustomAI => this.m_CustomAICount > 0;

        /// <summary>
        /// Order matters: components exist before Init because Init sets hp through LifeComponent,
        /// and the unit is listed and initialized before its skill and buff components initialize;
        /// UnitFactory adds type-specific behaviour last.
        /// </summary>
        public static SubUnit Create(Entity parent, UnitData unitData, Fix3 position)
        {
            SubUnit unit = new SubUnit();
            unit.Parent = parent;
            unit.BattleField = unitData.BattleField;
            unit.Id = unit.BattleField.IDGenerater.Get();
            unit.UnitData = unitData;
            unitData.SubUnit = unit;
            unit.Logic = new Entity { Parent = unit };
            unit.LifeComponent = unit.AddComponent<LifeComponent>();
            unit.BarComponent = unit.AddComponent<BarComponent>();
            unit.BuffComponent = unit.AddComponent<BuffComponent>();
            unit.SkillComponent = unit.AddComponent<SkillComponent>();
            unit.Stat.UnitId = unitData.UnitId;
            unit.BattleField.BattleUnit.Add(unit);
            unit.Init(unitData, position);
            unit.SkillComponent.Init();
            unit.BuffComponent.Init();
            UnitFactory.Create(unit, unit.UnitType);
            return unit;
        }

        /// <summary>
        /// 在 position 满血出生（或复活）
        /// </summary>
        public void Init(UnitData unitData, Fix3 position)
        {
            this.UnitData = unitData;
            this.Position = position;
            this.IsDie = false;
            this.InRelive = false;
            this.m_UnselectCount = 0;
            this.MaxHp = unitData.Hp;
            // Full health on every spawn or revive; Stat totals, damage records and the custom AI
            // count are kept.
            this.LifeComponent.FixHp(this.MaxHp);
            this.Stat.IsDie = false;
        }

        public void AddCanSelect()
        {
            ++this.m_UnselectCount;
        }

        /// <summary>
        /// 恢复可被选中：count 小于 0 时全部恢复
        /// </summary>
        public void ReleaseCanSelect(int count)
        {
            // Example: counter 2 and count 3 give 0 rather than -1; any negative count clears it.
            this.m_UnselectCount = count < 0 ? 0 : Math.Max(0, this.m_UnselectCount - count);
        }

        /// <summary>
        /// 自定义行为期间暂停 AI
        /// </summary>
        public void RefreshCustomAI(bool custom = false, int layer = 0)
        {
            // Each true call must be matched by a false call; extra false calls stop at zero.
            this.m_CustomAICount = custom ? this.m_CustomAICount + 1 : Math.Max(0, this.m_CustomAICount - 1);
        }

        /// <summary>
        /// 受到伤害：先扣护盾，再扣生命；返回扣除生命的量
        /// </summary>
        public int Damage(SubUnit from, int damage, long releaseId)
        {
            if (this.IsDie || damage <= 0)
            {
                return 0;
            }
            // CostShield returns the damage left after shields; since the invincible check comes
            // after, shields are consumed even on an invincible unit.
            damage = this.UnitData.Shield.CostShield(damage, this, from, true, releaseId);
            this.UnitData.Shield.StealShields(this, from);
            if (damage <= 0 || this.UnitData.IsInvincible)
            {
                return 0;
            }
            // Hp loss is capped at current hp: 80 damage at 50 hp costs 50, so statistics record
            // 50, not the overkill.
            int cost = Math.Min(damage, this.LifeComponent.CurHp);
            this.LifeComponent.FixHp(this.LifeComponent.CurHp - cost);
            // Recorded before ForceDead so the killing blow counts before death handlers run; the
            // killer id is 0 without a source unit.
            this.DamageCount(from, cost, 0, 0);
            if (this.LifeComponent.CurHp <= 0)
            {
                this.ForceDead(from?.Id ?? 0, releaseId);
            }
            return cost;
        }

        public void ForceDead(long killerId, long releaseId)
        {
            if (this.IsDie)
            {
                return;
            }
            // The IsDie guard makes the rest run only once per life.
            this.IsDie = true;
            this.Stat.IsDie = true;
            this.BattleData.SetOther("DieSourceId", killerId);
            this.LifeComponent.FixHp(0);
            this.UnitData.Shield.ClearShields(this);
            // Die lists are refreshed before the message and OnDead, so listeners already see the
            // unit as dead; CheckOver runs last.
            this.BattleField.BattleUnit.RefreshDieUnits();
            this.BattleField.MsgManager.Publish("UnitAliveState", this.Id, false);
            this.OnDead?.Invoke();
            this.BattleField.CheckOver();
        }

        /// <summary>
        /// 记入统计：type 0 为伤害（来源造成、自身承受），2 为治疗（来源治疗）；召唤物记到主人
        /// </summary>
        public void DamageCount(SubUnit from, int value, int type, int kind)
        {
            SubUnit source = from;
            // Climbs the master chain so a summon's summon credits the top master; if a master is
            // not found, source becomes null and no one is credited.
            while (source != null && source.IsSummon && source.MasterID != 0)
            {
                source = this.BattleField.GetUnit(source.MasterID, true);
            }
            // Example: summon S of master M deals 40 to T: T.Suffer +40, M.Damage +40, and S
            // records 40 against T. Types other than 0 and 2 are ignored.
            if (type == 0)
            {
                this.Stat.Suffer += value;
                if (source != null)
                {
                    source.Stat.Damage += value;
                }
                if (from != null)
                {
                    from.m_DamageEx[this.Id] = from.GetDamageEx(this.Id) + value;
                }
            }
            else if (type == 2 && source != null)
            {
                source.Stat.Cure += value;
            }
        }

        protected override void OnDisposed()
        {
            // Logic holds the behaviour components and is disposed with the unit; clearing OnDead
            // drops its subscribers.
            this.Logic?.Dispose();
            this.OnDead = null;
            this.UnitData = null;
            this.BattleField = null;
        }
    }
}
