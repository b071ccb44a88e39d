/*
 * Holds one battle unit's state and turns its saved config and the game's config tables into the
 * attribute values, flags and skills that combat code reads. Create sets the parent and calls
 * Awake, which binds the team and battle field, subscribes to team group changes for most battle
 * types and runs Initialize to build Cfg, Ability, Groups and Power. Refresh then calls Reset,
 * which recreates the display, shield and battle data, and DoRefresh, which builds UnitAttr,
 * writes config base values into group 30 and runs RefreshData. RefreshData adds growth,
 * equipment, emblem, holy item, throne, dress, awaken, skill and team attributes in a fixed order.
 * Type flags such as IsHero or IsCastle are worked out once from the unit's config and cached, and
 * damage helpers combine this unit's attributes with a target's buffs and attributes.
 */
using System;
using System.Collections.Generic;
using NPBehave;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Members used here but not declared here, such as InstanceId, BattleField, SetBattle,
    /// GetParent, Parent and OnInit, come from the base component. Subclasses override DataType,
    /// TeamData, DoRefresh, GetBuffValue and the empty OnRefresh hooks to supply equipment, emblem,
    /// throne and other per-source data.
    /// </summary>
    [ETModel.HideInHierarchy]
    public class UnitData : BattleComponent
    {
        /// <summary>
        /// Runtime unit bound to this data; GetSkillCD returns zero while it is null.
        /// </summary>
        public SubUnit SubUnit;

        /// <summary>
        /// Created in Initialize, then cleared and rebuilt by RefreshPower after each attribute
        /// rebuild; PowerValue reads it directly unless a child unit exists.
        /// </summary>
        public ETModel.PowerModifiableValue Power;
        /// <summary>
        /// Set in Awake and nulled in OnDisposed; the virtual TeamData property returns it, so
        /// subclasses can supply another team source.
        /// </summary>
        protected TeamData m_TeamData;
        /// <summary>
        /// Replaced only when RefreshAncillaryData runs with isReset true, which Reset does on
        /// every Refresh.
        /// </summary>
        public UnitShieldData Shield { get; protected set; }
        /// <summary>
        /// Replaced on every RefreshAncillaryData call and bound to Groups there, so skills, buffs
        /// and special attributes from an earlier refresh do not survive a new Refresh.
        /// </summary>
        public BattleData BattleData { get; protected set; }
        /// <summary>
        /// Created empty in Initialize and filled by Refresh(data); UnitId, level, quality, AI and
        /// resonance all read through it, so it must exist before any of those getters run.
        /// </summary>
        public UnitDataCfg Cfg;
        /// <summary>
        /// Recreated by Reset; RefreshRefValue and the model refresh methods fill its model and
        /// width values.
        /// </summary>
        public UnitDisplayData DisplayCfg { get; protected set; }
        /// <summary>
        /// Built lazily in DoRefresh from RefData rather than in Initialize, so every stat getter
        /// below needs at least one DoRefresh to have run first.
        /// </summary>
        public CharacterAttr UnitAttr { get; private set; }
        /// <summary>
        /// Created in Initialize with this unit as owner; the ability-backed properties below and
        /// SetEffectType read and write it.
        /// </summary>
        public CharacterAbility Ability { get; private set; }
        /// <summary>
        /// Created in Initialize with OnGroupChange as its change callback, so a value set on any
        /// group is pushed into UnitAttr under the same key.
        /// </summary>
        public ETModel.AttrGroups Groups { get; private set; }
        /// <summary>
        /// Set only by FixedDataType, when a subclass reports DataType 1.
        /// </summary>
        public bool IsDomain { get; private set; }

        /// <summary>
        /// Per-id property values created on demand by GetOtherValue; the dictionary comes from the
        /// shared pool.
        /// </summary>
        private Dictionary<long, ETModel.PropertyValue> m_OtherValues;

        /// <summary>
        /// Ability-backed stats: boolean ones ask CheckAbility for the tag, numeric ones read its
        /// summed value, and the int ones truncate it through int_value.
        /// </summary>
        public bool SkillCDZero { get { return Ability.CheckAbility(ETModel.AbilityTag.SkillCDZero); } }
        public Fix64 ShieldSteal { get { return Ability.GetAbilityValue(ETModel.AbilityTag.ShieldSteal); } }
        public Fix64 NormalDamageDec { get { return Ability.GetAbilityValue(ETModel.AbilityTag.NormalDamageDec); } }
        public Fix64 AtkRefreshCD { get { return Ability.GetAbilityValue(ETModel.AbilityTag.AtkRefreshCD); } }
        public Fix64 SkillRefreshCD { get { return Ability.GetAbilityValue(ETModel.AbilityTag.SkillRefreshCD); } }
        public Fix64 KillLowMonster { get { return Ability.GetAbilityValue(ETModel.AbilityTag.KillLowMonster); } }
        public bool LockCurTarget { get { return Ability.CheckAbility(ETModel.AbilityTag.LockTargetUntilDead); } }
        public bool SameMasterTarget { get { return Ability.CheckAbility(ETModel.AbilityTag.SameMasterTarget); } }
        public int MutinyNum { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Mutiny).int_value; } }
        /// <summary>
        /// These Multi_ counters are moved up and down by SetEffectType as effects of each kind are
        /// added and removed.
        /// </summary>
        public int GoodCount { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Multi_GoodCount).int_value; } }
        public int BadCount { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Multi_BadCount).int_value; } }
        public int AttrUpCount { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Multi_AttrUpCount).int_value; } }
        public int AttrDownCount { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Multi_AttrDownCount).int_value; } }
        public int InAbnormalCount { get { return Ability.GetAbilityValue(ETModel.AbilityTag.Multi_InAbnormalCount).int_value; } }
        public int ElectricReturnValue { get { return Ability.GetAbilityValue(ETModel.AbilityTag.ElectricReturnValue).int_value; } }

        /// <summary>
        /// BaseAttack and Attack pick the Atn or Int attribute from AtkType; BaseAttack reads the
        /// initial base value and Attack the final value.
        /// </summary>
        public int BaseAttack { get { return GetBaseAttack(AtkType); } }
        public int Attack { get { return GetAttack(AtkType); } }
        /// <summary>
        /// Each stat below is a key lookup into UnitAttr, so the key string must match the name
        /// used when the attribute groups were written.
        /// </summary>
        public int Atn { get { return UnitAttr.GetInt("Atn"); } }
        public int Int { get { return UnitAttr.GetInt("Int"); } }
        public int Def { get { return UnitAttr.GetInt("Def"); } }
        public int Res { get { return UnitAttr.GetInt("Res"); } }
        public Fix64 HitValue { get { return UnitAttr.Get("HitValue"); } }
        public Fix64 DodgeValue { get { return UnitAttr.Get("DodgeValue"); } }
        public Fix64 Hit { get { return UnitAttr.Get("Hit"); } }
        public Fix64 Dodge { get { return UnitAttr.Get("Dodge"); } }
        public Fix64 Block { get { return UnitAttr.Get("Block"); } }
        public Fix64 BreakBlock { get { return UnitAttr.Get("BreakBlock"); } }
        public Fix64 DefThrough { get { return UnitAttr.Get("DefThrough"); } }
        public Fix64 ResThrough { get { return UnitAttr.Get("ResThrough"); } }
        public Fix64 DefendThrough { get { return UnitAttr.Get("DefendThrough"); } }
        public Fix64 Crit { get { return UnitAttr.Get("Crit"); } }
        public Fix64 CritResist { get { return UnitAttr.Get("CritResist"); } }
        public Fix64 SkillCD { get { return UnitAttr.Get("SkillCD"); } }
        public Fix64 SkillFixCD { get { return UnitAttr.Get("SkillFixCD"); } }
        public Fix64 SkillCDDec { get { return UnitAttr.Get("SkillCDDec"); } }
        public Fix64 SkillCDAdd { get { return UnitAttr.Get("SkillCDAdd"); } }
        public Fix64 AtnReduce { get { return UnitAttr.Get("AtnReduce"); } }
        public Fix64 IntReduce { get { return UnitAttr.Get("IntReduce"); } }
        public Fix64 AtkCloseReduce { get { return UnitAttr.Get("AtkCloseReduce"); } }
        public Fix64 AtkRangeReduce { get { return UnitAttr.Get("AtkRangeReduce"); } }
        public Fix64 HitSputArea { get { return UnitAttr.Get("HitSputArea"); } }
        public Fix64 HitSputDamage { get { return UnitAttr.Get("HitSputDamage"); } }
        public Fix64 SputArea { get { return UnitAttr.Get("SputArea"); } }
        public Fix64 SputDamage { get { return UnitAttr.Get("SputDamage"); } }
        /// <summary>
        /// CurePercent, CureDec and ShieldDec add one to the stored bonus to form a multiplier,
        /// e.g. a stored Cure of 0.2 reads as 1.2; the neighbouring shield and cure getters return
        /// the raw value.
        /// </summary>
        public Fix64 CurePercent { get { return UnitAttr.Get("Cure") + Fix64.one; } }
        public Fix64 CureDec { get { return UnitAttr.Get("CureDec") + Fix64.one; } }
        public Fix64 CureTarget { get { return UnitAttr.Get("CureTarget"); } }
        public Fix64 CureTargetDec { get { return UnitAttr.Get("CureTargetDec"); } }
        public Fix64 ShieldPercent { get { return UnitAttr.Get("ShieldPercent"); } }
        public Fix64 ShieldDec { get { return UnitAttr.Get("ShieldDec") + Fix64.one; } }
        public Fix64 ShieldDamageReduce { get { return UnitAttr.Get("ShieldDamageReduce"); } }
        public Fix64 AtkShieldDamage { get { return UnitAttr.Get("AtkShieldDamage"); } }
        public Fix64 Hurt { get { return UnitAttr.Get("Hurt"); } }
        public Fix64 AtnHurt { get { return UnitAttr.Get("AtnHurt"); } }
        public Fix64 IntHurt { get { return UnitAttr.Get("IntHurt"); } }
        public Fix64 DazeHurt { get { return UnitAttr.Get("DazeHurt"); } }
        public Fix64 BurnHurt { get { return UnitAttr.Get("BurnHurt"); } }
        public Fix64 FrozenHurt { get { return UnitAttr.Get("FrozenHurt"); } }
        public Fix64 SlowHurt { get { return UnitAttr.Get("SlowHurt"); } }
        public Fix64 BleedHurt { get { return UnitAttr.Get("BleedHurt"); } }
        public Fix64 DamagePercent { get { return UnitAttr.Get("Damage"); } }
        public Fix64 DamageAppend { get { return UnitAttr.Get("DamageAppend"); } }
        public Fix64 DamageReduce { get { return UnitAttr.Get("DamageReduce"); } }
        public Fix64 DamageDec { get { return UnitAttr.Get("DamageDec"); } }
        public Fix64 FinalSkillHurt { get { return UnitAttr.Get("FinalSkillHurt"); } }
        public Fix64 MaxHurtHpPercent { get { return UnitAttr.Get("MaxHurtHpPercent"); } }
        public Fix64 MaxSkillHurtHpPercent { get { return UnitAttr.Get("MaxSkillHurtHpPercent"); } }
        public Fix64 FinalDamage { get { return UnitAttr.Get("FinalDamage"); } }
        public Fix64 SkillDamage { get { return UnitAttr.Get("SkillDamage"); } }
        public Fix64 NormalDamage { get { return UnitAttr.Get("NormalDamage"); } }
        public Fix64 SameTargetDamage { get { return UnitAttr.Get("SameTargetDamage"); } }
        public Fix64 PlayerDamage { get { return UnitAttr.Get("PlayerDamage"); } }
        public Fix64 PlayerDamageDec { get { return UnitAttr.Get("PlayerDamageDec"); } }
        public int PlayerDamageValue { get { return UnitAttr.GetInt("PlayerDamageValue"); } }
        public Fix64 CastlerDamage { get { return UnitAttr.Get("CastleDamage"); } }
        public Fix64 TowerDamage { get { return UnitAttr.Get("TowerDamage"); } }
        public Fix64 BossDamage { get { return UnitAttr.Get("BossDamage"); } }
        public Fix64 ToMonsterDamage { get { return UnitAttr.Get("ToMonsterDamage"); } }
        public Fix64 MonsterDamageValue { get { return UnitAttr.Get("MonsterDamageValue"); } }
        public Fix64 LadderDamage { get { return UnitAttr.Get("LadderDamage"); } }
        public int LadderDamageValue { get { return UnitAttr.GetInt("LadderDamageValue"); } }
        public Fix64 AbyssTotemsDamage { get { return UnitAttr.Get("AbyssTotemsDamage"); } }
        public Fix64 LordSkillDamage { get { return UnitAttr.Get("LordSkillDamage"); } }
        public Fix64 CritedDamageDec { get { return UnitAttr.Get("CritedDamageDec"); } }
        public Fix64 LadderCritedDamageDec { get { return UnitAttr.Get("LadderCritedDamageDec"); } }
        public Fix64 LordDamageDec { get { return UnitAttr.Get("LordDamageDec"); } }
        public Fix64 BossDamageDec { get { return UnitAttr.Get("BossDamageDec"); } }
        public Fix64 MonsterDamageDec { get { return UnitAttr.Get("MonsterDamageDec"); } }
        public Fix64 AbnormalDamage { get { return UnitAttr.Get("AbnormalDamage"); } }
        public int AbnormalNumDamage { get { return UnitAttr.GetInt("AbnormalNumDamage"); } }
        public Fix64 DazeDamage { get { return UnitAttr.Get("DazeDamage"); } }
        public Fix64 BurnDamage { get { return UnitAttr.Get("BurnDamage"); } }
        public Fix64 FrozenDamage { get { return UnitAttr.Get("FrozenDamage"); } }
        public Fix64 SlowDamage { get { return UnitAttr.Get("SlowDamage"); } }
        public Fix64 BleedDamage { get { return UnitAttr.Get("BleedDamage"); } }
        public Fix64 ControlDamage { get { return UnitAttr.Get("ControlDamage"); } }
        public Fix64 RestrainDamage { get { return UnitAttr.Get("RestrainDamage"); } }
        public Fix64 BeRestrainDamageDec { get { return UnitAttr.Get("BeRestrainDamageDec"); } }
        public Fix64 ToLandDamageReduce { get { return UnitAttr.Get("ToLandDamageReduce"); } }
        public Fix64 ToAirDamageReduce { get { return UnitAttr.Get("ToAirDamageReduce"); } }
        public Fix64 Speed { get { return UnitAttr.Get("Speed"); } }
        public Fix64 AtkSpeed { get { return UnitAttr.Get("AtkSpeed"); } }
        public Fix64 AtkArea { get { return UnitAttr.Get("AtkArea"); } }
        public int AtkCount { get { return UnitAttr.GetInt("AtkCount"); } }
        public int Catapult { get { return UnitAttr.GetInt("Catapult"); } }
        public Fix64 Control { get { return UnitAttr.Get("Control"); } }
        public Fix64 LifeTime { get { return UnitAttr.Get("LifeTime"); } }
        public Fix64 SummonTime { get { return UnitAttr.Get("SummonTime"); } }
        public int SummonNum { get { return UnitAttr.GetInt("SummonNum"); } }
        public int SummonMultiple { get { return UnitAttr.GetInt("SummonMultiple"); } }
        public int SummonHumanMultiple { get { return UnitAttr.GetInt("SummonHumanMultiple"); } }
        public Fix64 Resilient { get { return UnitAttr.Get("Resilient"); } }
        public Fix64 AtkDamageReduce { get { return UnitAttr.Get("AtkDamageReduce"); } }
        public Fix64 SkillDamageReduce { get { return UnitAttr.Get("SkillDamageReduce"); } }
        public Fix64 LifeSteal { get { return UnitAttr.Get("LifeSteal"); } }
        public Fix64 SummonStrengthen { get { return UnitAttr.Get("SummonStrengthen"); } }


        /// <summary>
        /// Integer base stats that FixedBattleAttr copies into group 30 and CheckFixedBattleAttr
        /// compares between base and final value.
        /// </summary>
        public static List<string> FixedBattleAttrList = new List<string> { "Hp", "Atn", "Int", "Def", "Res" };
        /// <summary>
        /// Fractional stats that RefreshAttributes seeds with zero when UnitAttr lacks them, and
        /// that FixedBattleAttr copies into group 30 along with the integer list.
        /// </summary>
        public static List<string> FixedFloatBattleAttrList = new List<string> {
                "Crit", "CritResist", "CritDamage", "HitValue", "DodgeValue", "Damage", "DamageReduce", "AtnReduce", "IntReduce",
                "CureTarget", "Cure", "ShieldTarget",  "ShieldPercent", "SummonStrengthen", "SkillCD", "LadderDamage", "DefThrough", "ResThrough",
                "ToLandDamage", "ToAirDamage",  "BossDamage", "ToLandDamageReduce", "ToAirDamageReduce", "BossDamageDec", "PlayerDamage", "PlayerDamageDec", "ToAbnormalDamage", "AbnormalDamageReduce",
                "SummonerToDamage", "MageToDamage", "ArcherToDamage", "SupplyToDamage", "SummonerFromReduce", "MageFromReduce", "ArcherFromReduce", "SupplyFromReduce",
                "FinalDamageEx", "FinalDamageReduceEx"
            };

        /// <summary>
        /// Returns zero for every argument, so the ExtHurt term that GetDamageByTarget adds through
        /// it contributes nothing.
        /// </summary>
        public Fix64 GetExtAttrValue(CharacterAttr attr, string key, UnitData target = null)
        {
            return Fix64.zero;
        }

        /// <summary>
        /// Get-or-create lookup: the first call for an id stores a new property value built from 0
        /// and later calls return that same instance.
        /// </summary>
        public ETModel.PropertyValue GetOtherValue(long iid)
        {
            // The pooled dictionary is only taken on first use, so units that never call this keep
            // it null.
            if (m_OtherValues == null)
                m_OtherValues = ETModel.Pools.GetDict<long, ETModel.PropertyValue>();

            if (m_OtherValues.TryGetValue(iid, out var value))
                return value;

            // Adds the new entry and reads it back so the stored instance is the one returned.
            m_OtherValues.Add(iid, ETModel.PropertyValue.Create(0, true));
            return m_OtherValues[iid];
        }

        /// <summary>
        /// Read by FixedDataType during Initialize; a subclass returning 1 makes IsDomain true.
        /// </summary>
        public virtual int DataType => 0;        //type为0战斗数据，1关卡数据

        public virtual TeamData TeamData => m_TeamData;

        public virtual bool IsTeamUnit => true;

        public long Id => InstanceId;

        /// <summary>
        /// Runs at the start of both Refresh overloads so a reload starts with fresh display,
        /// shield and battle data and no master, mutiny, interrupt or child state left from the
        /// previous unit.
        /// </summary>
        protected void Reset()
        {
            RefreshAncillaryData(true);              //清理基础数据 
            MasterSkill = 0;
            MasterID = 0;
            MasterSkill = 0;
            MutinyID = 0;
            MutinyDamage = 0;
            MutinyOverAction = null;
            Invincible = false;
            ArrowPrefab = null;
            MainSkill = 0;
            InterruptAttack = false;
            TempCostHp = 0;
            LastAttackIID = 0;
            // The child is disposed so RefreshArmy creates a new one for the reloaded unit instead
            // of reusing a child built for the old id.
            Child?.Dispose();
            Child = null;
        }

        /// <summary>
        /// 初始化单位战斗数据
        /// </summary>
        /// <param name="team"></param>
        public virtual void Awake(TeamData team)
        {
            // The battle field is bound and OnInit runs before the team is stored, and Initialize
            // runs last so Cfg, Ability, Groups and Power exist before any Refresh.
            SetBattle(team.BattleField);
            OnInit();
            m_TeamData = team;
            if (m_TeamData != null)
            {
                // Explore and None battles skip the subscription; OnDisposed applies the same
                // test, so the unsubscribe matches exactly when a subscribe happened.
                if (m_TeamData.BattleType != BattleType.None && m_TeamData.BattleType != BattleType.Explore)
                    m_TeamData.OnGroupChgAction += OnTeamGroupChange;
            }
            // Both camps start equal; BattleCamp can later be changed on its own, which SkillSite
            // and the Now properties then reflect.
            RealCamp = BattleCamp = team == null ? BattleCamp.Player : team.BattleCamp;
            // IsEnemy reads RealCamp, so this has to follow the camp assignment above.
            IsRight = IsRightNow = IsEnemy;
            Initialize();
        }

        /// <summary>
        /// Full construction path: Awake followed by a data load that does not run RefreshTeam.
        /// </summary>
        public virtual void Awake(TeamData team, ETModel.DData data)
        {
            Awake(team);
            Refresh(data, false);
        }

        /// <summary>
        /// Releases everything this unit owns; Cfg, DisplayCfg and Shield are disposed without a
        /// null check, so this expects Initialize and at least one Reset to have run.
        /// </summary>
        protected override void OnDisposed()
        {
            // A team already disposed is not touched, so disposal order between team and unit does
            // not matter for the event.
            if (m_TeamData != null && !m_TeamData.IsDisposed)
            {
                if (m_TeamData.BattleType != BattleType.None && m_TeamData.BattleType != BattleType.Explore)
                    m_TeamData.OnGroupChgAction -= OnTeamGroupChange;
            }
            m_TeamData = null;

            if (BattleData != null)
            {
                BattleData.Dispose();
                BattleData = null;
            }

            if (UnitAttr != null)
            {
                UnitAttr.Dispose();
                UnitAttr = null;
            }

            if (Ability != null)
            {
                Ability.Dispose();
                Ability = null;
            }

            if (Groups != null)
            {
                Groups.Dispose();
                Groups = null;
            }

            if (Power != null)
            {
                Power.Dispose();
                Power = null;
            }
            Direct = 0;
            ParentData = null;
            AnimKey = null;
            HitAnimKey = null;
            Child?.Dispose();
            Child = null;

            Cfg.Dispose();
            Cfg = null;

            DisplayCfg.Dispose();
            DisplayCfg = null;

            Shield.Dispose();
            Shield = null;
            SubUnit = null;

            // Clears the cached type flags so a reused instance recomputes them on the next flag
            // read.
            IsFixed = false;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected virtual void Initialize()
        {
            // Runs first so IsDomain is known before any other setup.
            FixedDataType();    //固定类型数据

            // Cfg starts empty, so UnitId reads 0 until Refresh loads data into it.
            Cfg = UnitDataCfg.Create();           
            Ability = new CharacterAbility(this);
            Groups = ETModel.AttrGroups.Create(OnGroupChange, true);
            Power = ETModel.PowerModifiableValue.Create(true);
            IsSummon = false;

            // Hook for subclasses; empty here.
            RegisterEvents();
        }

        protected virtual void RegisterEvents()
        {

        }

        /// <summary>
        /// Handler subscribed in Awake: a team group change updates the same key in this unit's
        /// UnitAttr.
        /// </summary>
        protected virtual void OnTeamGroupChange(string attr,ETModel.PropertyValue value)
        {
            UnitAttr.Refresh(attr, value);
        }

        /// <summary>
        /// 刷新配置属性
        /// </summary>
        private void RefreshAttributes()
        {
            // Rebuilds group 30 from the unit config. Crit, Block and BreakBlock are stored as
            // percentages in config and divided by 100, e.g. Crit 15 becomes 0.15; close-range
            // units get their body width added to AtkArea, e.g. AtkArea 2 plus BodyWidth 1 gives
            // 3.
            Groups.Refresh(30, group =>
            {
                SetEnsureGroupAttr(group, "Hp", RefData.Hp);
                SetEnsureGroupAttr(group, "Atn", RefData.Atn);
                SetEnsureGroupAttr(group, "Def", RefData.Def);
                SetEnsureGroupAttr(group, "Int", RefData.Int);
                SetEnsureGroupAttr(group, "Res", RefData.Res);
                SetEnsureGroupAttr(group, "Speed", RefData.Speed);
                SetEnsureGroupAttr(group, "AtkSpeed", RefData.AtkSpeed);
                SetEnsureGroupAttr(group, "Crit", RefData.Crit/ Fix64.hundred);
                SetEnsureGroupAttr(group, "Block",  RefData.Block / Fix64.hundred);
                SetEnsureGroupAttr(group, "BreakBlock",  RefData.BreakBlock / Fix64.hundred);
                SetEnsureGroupAttr(group, "AtkArea", RefData.AtkArea + (IsClose ? RefData.BodyWidth : 0));
                SetEnsureGroupAttr(group, "AtkCount", RefData.AtkCount);
                SetEnsureGroupAttr(group, "AtkWave", RefData.AtkWave);
                SetEnsureGroupAttr(group, "SputArea", RefData.SputArea);
                SetEnsureGroupAttr(group, "SputDamage", RefData.SputDamage);
                SetEnsureGroupAttr(group, "HitSputArea", RefData.HitSputArea);
                SetEnsureGroupAttr(group, "HitSputDamage", RefData.HitSputDamage);
                SetEnsureGroupAttr(group, "HitValue", RefData.HitValue);
                SetEnsureGroupAttr(group, "DodgeValue", RefData.DodgeValue);

                // FinalSkillHurt and FinalDamage start at 1 here.
                SetEnsureGroupAttr(group, "FinalSkillHurt", 1);
                SetEnsureGroupAttr(group, "FinalDamage", 1);

                // Any listed fractional stat that UnitAttr still lacks is created at zero, so
                // later Get calls on these keys find an entry.
                for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
                {
                    string attr = FixedFloatBattleAttrList[i];
                    if (!UnitAttr.CheckAttr(attr))
                    {
                        SetEnsureGroupAttr(group, attr, Fix64.zero);
                    }
                }
            });

            // Power is recomputed only after group 30 is rebuilt, so it reflects the new base
            // values.
            Power.Clear();
            RefreshPower();
        }

        /// <summary>
        /// Home-guard variant of RefreshAttributes: Hp and the attack stat come from the quality's
        /// home-guard config instead of the unit config, Def and Res are zero, and a missing config
        /// gives zero for Hp and attack.
        /// </summary>
        private void RefreshHomeGuardAttributes()
        {
            Groups.Refresh(30, group =>
            {
                HomeGuardAttrConfig homeGuardAttrConfig = HomeGuardAttrConfigCategory.Instance.GetConfig(Quality);
                int startAtk = homeGuardAttrConfig?.StartAtk ?? 0;
                SetEnsureGroupAttr(group, "Hp", homeGuardAttrConfig?.StartHp ?? 0);
                // The starting attack goes to Atn for physical units and to Int for magic ones;
                // the other attack stat is zero, and a unit with neither type gets zero in both.
                SetEnsureGroupAttr(group, "Atn", AtkType == AtkType.Physical ? startAtk : 0);
                SetEnsureGroupAttr(group, "Def", 0);
                SetEnsureGroupAttr(group, "Int", AtkType == AtkType.Magic ? startAtk : 0);
                SetEnsureGroupAttr(group, "Res", 0);
                SetEnsureGroupAttr(group, "Speed", RefData.Speed );
                SetEnsureGroupAttr(group, "AtkSpeed", RefData.AtkSpeed);
                SetEnsureGroupAttr(group, "Crit", RefData.Crit / Fix64.hundred);
                SetEnsureGroupAttr(group, "Block", RefData.Block / Fix64.hundred);
                SetEnsureGroupAttr(group, "BreakBlock", RefData.BreakBlock / Fix64.hundred);
                SetEnsureGroupAttr(group, "AtkArea", RefData.AtkArea + (IsClose ? RefData.BodyWidth : 0));
                SetEnsureGroupAttr(group, "AtkCount", RefData.AtkCount);
                SetEnsureGroupAttr(group, "AtkWave", RefData.AtkWave);
                SetEnsureGroupAttr(group, "SputArea", RefData.SputArea);
                SetEnsureGroupAttr(group, "SputDamage", RefData.SputDamage);
                SetEnsureGroupAttr(group, "HitSputArea", RefData.HitSputArea);
                SetEnsureGroupAttr(group, "HitSputDamage", RefData.HitSputDamage);
                SetEnsureGroupAttr(group, "HitValue", RefData.HitValue);
                SetEnsureGroupAttr(group, "DodgeValue", RefData.DodgeValue);
                for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
                {
                    string attr = FixedFloatBattleAttrList[i];
                    if (!UnitAttr.CheckAttr(attr))
                    {
                        SetEnsureGroupAttr(group, attr, Fix64.zero);
                    }
                }
            });
            Power.Clear();
            RefreshPower();
        }

        /// <summary>
        /// Writes the group value, and only when UnitAttr does not yet know the key registers it
        /// with the group's property value so later lookups on that key resolve.
        /// </summary>
        private void SetEnsureGroupAttr(ETModel.AttrGroup group, string attr, Fix64 value)
        {
            group.SetAttr(attr, value);
            if (!UnitAttr.CheckAttr(attr))
                UnitAttr.Refresh(attr, group.GetPValue(attr));
        }

        /// <summary>
        /// Weights per unit type come from the power config as (attribute name, weight) pairs; a
        /// missing or empty list leaves Power as cleared.
        /// </summary>
        private void RefreshPower()
        {
            var attrs = AttrPowerConfigCategory.Instance.GetAttrs(RefData.UnitType);
            if (attrs == null || attrs.Count <= 0)
                return;
            foreach (var item in attrs)
            {
                ETModel.BaseAttr attr = null;
                switch (item.Item1)
                {
                    // Defend entries are skipped and Atk maps to Int for magic units and Atn
                    // otherwise.
                    case "Defend":
                        continue;
                    case "Atk":
                        attr = UnitAttr.GetBaseAttr(AtkType == AtkType.Magic ? "Int" : "Atn");
                        break;
                    default:
                        attr = UnitAttr.GetBaseAttr(item.Item1);
                        break;
                }
                // A weight whose attribute is missing from UnitAttr is reported with the whole
                // pair in the log.
                if (attr == null)
                {
                    ETModel.Log.Error($"不存在属性：{item}");
                }
                Power.RefreshPower(attr, item.Item2);
            }
        }

        /// <summary>
        /// Change callback given to Groups in Initialize; copies each changed group value into
        /// UnitAttr.
        /// </summary>
        protected void OnGroupChange(string attr, ETModel.PropertyValue value)
        {
            UnitAttr.Refresh(attr, value);
        }

        /// <summary>
        /// 类型默认为0,如果存在insId,直接为domainData类型
        /// </summary>
        private void FixedDataType()
        {
            // Only DataType 1 sets the flag; it is never cleared here.
            if (DataType == 1)
                IsDomain = true;
        }
        /// <summary>
        /// Pins the unit's current battle stats into group 30 and strips the other groups. Castles,
        /// components, armies, units in a None battle and children of an army are left untouched.
        /// </summary>
        public void FixedBattleAttr()
        {
            if (IsComponent || IsCastle || IsArmy)
                return;
            if (BattleField.BattleType == BattleType.None)
                return;
            var parent = GetParent<UnitData>();
            if (parent != null && parent.IsArmy)
                return;
            //确保战斗属性字段不会被直接操作
            for (int i = 0; i < FixedBattleAttrList.Count; i++)
            {
                // Each fixed stat's current final value is written as its group 30 value.
                var item = FixedBattleAttrList[i];
                Groups.SetGroupValue(30, item, UnitAttr.Get(item), true);
            }
            for (int i = 0; i < FixedFloatBattleAttrList.Count; i++)
            {
                var item = FixedFloatBattleAttrList[i];
                Groups.SetGroupValue(30, item, UnitAttr.Get(item), true);
            }
            //战斗中无护甲属性，所以默认设置为0
            Groups.SetGroupValue(30, AtkType == AtkType.Magic ? "Atn" : "Int", 0, true);
            //引发装备属性,使战斗属性失效
            for (long i = 111; i < 118; i++)
            {
                Groups.Clear(i);
            }

            //引发技能,使攻速属性失效
            if (IsHero)
            {
                Groups.Clear(33);
            }
        }

        /// <summary>
        /// Logs each fixed integer stat whose final value differs from its base value, which after
        /// FixedBattleAttr means some other group still changes it.
        /// </summary>
        private void CheckFixedBattleAttr()
        {
            for (int i = 0; i < FixedBattleAttrList.Count; i++)
            {
                var item = FixedBattleAttrList[i];
                var value = UnitAttr.GetInt(item);
                var initValue = UnitAttr.GetIntBaseValue(item);
                if (value != initValue)
                {
                    ETModel.Log.Error($"[{item}]初始基础值固定不正确，请检查： 基础|{initValue} 最终|{value}");
                }
            }
        }

        /// <summary>
        /// Each flag below is a cached field behind a getter that first calls FixedJudgmentValue,
        /// so the first flag read computes the whole set from config at once.
        /// </summary>
        protected ETModel.AtkType m_AtkType;
        public ETModel.AtkType AtkType
        {
            get
            {
                FixedJudgmentValue();
                return m_AtkType;
            }
        }
        protected bool m_IsClose;
        public bool IsClose
        {
            get
            {
                FixedJudgmentValue();
                return m_IsClose;
            }
        }
        protected int[] m_FloorAI;
        public int[] FloorAI
        {
            get
            {
                FixedJudgmentValue();
                return m_FloorAI;
            }
        }
        protected bool m_CanAttack;
        public bool CanAttack
        {
            get
            {
                FixedJudgmentValue();
                return m_CanAttack;
            }
        }
        protected bool m_IsMaxQuality;
        public bool IsMaxQuality
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMaxQuality;
            }
        }
        protected bool m_IsHero;
        public bool IsHero
        {
            get
            {
                FixedJudgmentValue();
                return m_IsHero;
            }
        }
        protected bool m_IsReinforcementsSlot;
        public bool IsReinforcementsSlot
        {
            get
            {
                FixedJudgmentValue();
                return m_IsReinforcementsSlot;
            }
        }
        protected bool m_IsCastle;
        public bool IsCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastle;
            }
        }
        protected bool m_IsBattleCastle;
        public bool IsBattleCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsBattleCastle;
            }
        }
        protected bool m_IsNormalCastle;
        public bool IsNormalCastle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsNormalCastle;
            }
        }
        protected bool m_IsWall;
        public bool IsWall
        {
            get
            {
                FixedJudgmentValue();
                return m_IsWall;
            }
        }
        protected bool m_IsSingle;
        public bool IsSingle
        {
            get
            {
                FixedJudgmentValue();
                return m_IsSingle;
            }
        }
        protected bool m_IsArmy;
        public bool IsArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsArmy;
            }
        }

        protected bool m_IsMainArmy;
        public bool IsMainArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMainArmy;
            }
        }
        protected bool m_IsChildArmy;
        public bool IsChildArmy
        {
            get
            {
                FixedJudgmentValue();
                return m_IsChildArmy;
            }
        }
        protected bool m_IsTurret;
        public bool IsTurret
        {
            get
            {
                FixedJudgmentValue();
                return m_IsTurret;
            }
        }
        protected bool m_IsArmor;
        public bool IsArmor
        {
            get
            {
                FixedJudgmentValue();
                return m_IsArmor;
            }
        }
        protected bool m_IsAmplifier;
        public bool IsAmplifier
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAmplifier;
            }
        }
        protected bool m_IsGuard;
        public bool IsGuard
        {
            get
            {
                FixedJudgmentValue();
                return m_IsGuard;
            }
        }
        protected bool m_IsCharger;
        public bool IsCharger
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCharger;
            }
        }
        protected bool m_IsMoveUnit;
        public bool IsMoveUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMoveUnit;
            }
        }
        protected bool m_IsCanMoveUnit;
        public bool IsCanMoveUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCanMoveUnit;
            }
        }
        protected bool m_ExistHp;
        public bool ExistHp
        {
            get
            {
                FixedJudgmentValue();
                return m_ExistHp;
            }
        }
        protected bool m_IsCastleUnit;
        public bool IsCastleUnit
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastleUnit;
            }
        }
        protected bool m_IsComponent;
        public bool IsComponent
        {
            get
            {
                FixedJudgmentValue();
                return m_IsComponent;
            }
        }
        protected bool m_IsAttackComp;
        public bool IsAttackComp
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAttackComp;
            }
        }
        protected bool m_IsMonster;
        public bool IsMonster
        {
            get
            {
                FixedJudgmentValue();
                return m_IsMonster;
            }
        }
        protected bool m_IsBoss;
        public bool IsBoss
        {
            get
            {
                FixedJudgmentValue();
                return m_IsBoss;
            }
        }
        protected bool m_ExistMainSkill;
        public bool ExistMainSkill
        {
            get
            {
                FixedJudgmentValue();
                return m_ExistMainSkill;
            }
        }
        protected bool m_IsInvincible;
        public bool IsInvincible
        {
            get
            {
                FixedJudgmentValue();
                return m_IsInvincible;
            }
        }
        protected bool m_IsCastleTarget;
        public bool IsCastleTarget
        {
            get
            {
                FixedJudgmentValue();
                return m_IsCastleTarget;
            }
        }
        protected bool m_InLadderBattle;
        public bool InLadderBattle
        {
            get
            {
                FixedJudgmentValue();
                return m_InLadderBattle;
            }
        }
        protected bool m_InNormalBattle;
        public bool InNormalBattle
        {
            get
            {
                FixedJudgmentValue();
                return m_InNormalBattle;
            }
        }
        protected bool m_IsLand;
        public bool IsLand
        {
            get
            {
                FixedJudgmentValue();
                return m_IsLand;
            }
        }
        protected bool m_IsAir;
        public bool IsAir
        {
            get
            {
                FixedJudgmentValue();
                return m_IsAir;
            }
        }
        protected bool m_IsRealLand;
        public bool IsRealLand
        {
            get
            {
                FixedJudgmentValue();
                return m_IsRealLand;
            }
        }
        /// <summary>
        /// True once the cached flags have been computed; cleared only in OnDisposed within this
        /// class.
        /// </summary>
        protected bool IsFixed;

        /// <summary>
        /// Fills every static flag from RefData, which is looked up by the current UnitId, so
        /// Cfg.UnitId and the team must be set before the first flag read or the cache holds values
        /// for the wrong unit.
        /// </summary>
        protected void FixedJudgmentValue()
        {
            if (IsFixed)
                return;
            m_AtkType = RefData.AtkType;
            m_IsClose = RefData.IsClose;
            m_FloorAI = RefData.FloorAI;
            // IsMainArmy is only the config Army type; IsArmy also counts children of an army and
            // is set in RefreshDynamic.
            m_IsMainArmy = RefData.UnitType == UnitType.Army;
            m_IsTurret = RefData.UnitType == UnitType.Turret;
            m_IsArmor = RefData.UnitType == UnitType.Armor;
            m_IsSingle = RefData.UnitType == UnitType.Single;
            m_IsGuard = RefData.UnitType == UnitType.Guard;
            m_IsCharger = RefData.UnitType == UnitType.Charger;
            m_IsAmplifier = RefData.UnitType == UnitType.Amplifier;
            m_IsMonster = RefData.UnitType == UnitType.Monster;
            m_IsBoss = RefData.MonsterType == MonsterType.Boss;
            m_IsCastle = RefData.UnitType == UnitType.Castle;
            // Ladder and Duel both count as ladder battles.
            m_InLadderBattle = TeamData.BattleType == BattleType.Ladder || TeamData.BattleType == BattleType.Duel;
            m_InNormalBattle = TeamData.BattleType == BattleType.Normal;
            m_IsComponent = m_IsTurret || m_IsArmor || m_IsAmplifier;
            // Overwrites the public Race and Site fields from config, so values assigned to them
            // earlier are replaced on the first flag read.
            Race = RefData.UnitRace;
            Site = RefData.UnitSite;
            m_IsHero = RefData.IsHero;
            m_IsWall = Race == UnitRace.Wall;
            m_IsCastleTarget = m_IsGuard || m_IsArmor;
            m_ExistMainSkill = m_IsGuard || m_IsAmplifier;
            // A unit can attack if either its attack kind id is non-zero or it has a physical or
            // magic attack type.
            m_CanAttack = RefData.UnitAtkType != 0 || RefData.AtkType != AtkType.None;
            m_IsAttackComp = m_IsTurret && m_CanAttack;
            m_IsBattleCastle = m_IsCastle && Race == UnitRace.None;
            m_IsNormalCastle = m_IsCastle && (Race == UnitRace.None || Race == UnitRace.Wall);
            m_IsMoveUnit = m_IsCastle || RefData.UnitType == UnitType.Summon || m_IsCharger;
            // Movement needs both a positive configured speed and a summon, monster or charger
            // type; IsMoveUnit above ignores speed.
            m_IsCanMoveUnit = RefData.Speed > 0 && (RefData.UnitType == UnitType.Summon || m_IsMonster || m_IsCharger);
            m_ExistHp = m_IsCastle || m_IsGuard || m_IsArmor || RefData.UnitType == UnitType.Summon || m_IsMonster || m_IsCharger;
            // Any site other than Air counts as land; IsRealLand further requires a charger,
            // summon or monster type.
            m_IsLand = Site != (int)SubUnitSite.Air;
            m_IsAir = !m_IsLand;
            m_IsRealLand = Site != (int)SubUnitSite.Air && (RefData.UnitType == UnitType.Charger || RefData.UnitType == UnitType.Summon || RefData.UnitType == UnitType.Monster);
            // RefreshDynamic reads the backing fields rather than the getters, so calling it
            // before IsFixed is set does not re-enter this method.
            RefreshDynamic();
            IsFixed = true;
        }

        /// <summary>
        /// Recomputes the flags that depend on values that can change after the first read:
        /// quality, parent, slot and the Invincible property. RefreshData calls it on every refresh
        /// while the static flags stay cached.
        /// </summary>
        public void RefreshDynamic()
        {
            m_IsMaxQuality = UnitQualityConfigCategory.Instance.GetIsMaxQuality(UnitId, Quality);
            m_IsChildArmy = ParentData != null && ParentData.IsArmy;
            m_IsArmy = m_IsMainArmy || m_IsChildArmy;
            m_IsCastleUnit = m_IsCastle || m_IsArmy || m_IsGuard || m_IsComponent;
            // Example: a turret is invincible regardless of the Invincible property; a unit of
            // another type is invincible only when that property is true.
            m_IsInvincible = (m_IsCastle && Race == UnitRace.None) || (m_IsArmy || m_IsTurret || m_IsAmplifier || Invincible);
            m_IsReinforcementsSlot = UnitSlotConfigCategory.Instance.IsReinforcements(Slot);
        }

        public virtual bool IsDomainData => false;

        /// <summary>
        /// A zero from the team means the unit has no floor placement, so air units fall back to 3
        /// and others to 1.
        /// </summary>
        public virtual int Floor
        {
            get
            {
                var floor = TeamData.GetFloor(this);
                if (floor == 0)
                {
                    //如果是非上阵单位（例如堡垒类单位，友军战，堡垒内，永远取配置中的值）
                    if (IsAir)
                    {
                        floor = 3;
                    }
                    else
                    {
                        floor = 1;
                    }
                }
                return floor;
            }
        }

        /// <summary>
        /// A non-positive column from the team falls back to 9.
        /// </summary>
        public virtual int Column
        {
            get
            {
                var column = TeamData.GetColumn(this);
                if (column <= 0)
                {
                    column = 9;
                }
                return column;
            }
        }

        /// <summary>
        /// Returns 0 once the team is disposed, which InTeam treats as not deployed.
        /// </summary>
        public int Slot
        {
            get { if (!TeamData.IsDisposed)return TeamData.GetSlot(this); return 0; }
        }

        public bool InTeam
        {
            get { return Slot > 0; }
        }

        /// <summary>
        /// Looked up on each access by UnitId, so changing Cfg.UnitId changes it at once, while the
        /// cached flags keep the old unit's values until IsFixed is cleared.
        /// </summary>
        public UnitConfig RefData
        {
            get
            {
                return UnitConfigCategory.Instance.Get(UnitId);
            }
        }

        public UnitGrowConfig GrowConfig
        {
            get
            {
                return UnitGrowConfigCategory.Instance.Get(RefData.GrowConfig);
            }
        }

        /// <summary>
        /// Uses the effective Level and LevelStep, which include resonance.
        /// </summary>
        public UnitGrowFactorConfig GrowFactorConfig
        {
            get
            {
                return UnitGrowFactorConfigCategory.Instance.GetConfig(Level, LevelStep);
            }
        }

        /// <summary>
        /// Castles use their own model, other units the team's castle model, and units with no team
        /// a fixed default id.
        /// </summary>
        public string CastleModel => IsCastle ? Model : TeamData != null ? TeamData.CastleModel : "90001";

        /// <summary>
        /// A unit with a child sums power over its children through GetTotalLong; others read Power
        /// directly.
        /// </summary>
        public long PowerValue
        {
            get
            {
                if (Child == null)
                    return Power.Power;
                return GetTotalLong(UnitAttribute.Power);
            }
        }

        /// <summary>
        /// Returns which sites this unit's skills can target. A monster whose current camp differs
        /// from its real camp gets All when it flies and Land otherwise.
        /// </summary>
        public SkillSite SkillSite
        {
            get
            {
                if (BattleCamp != RealCamp)
                {
                    if (IsMonster)
                    {
                        if (Site == (int)SubUnitSite.Air)
                            return SkillSite.All;
                        return SkillSite.Land;
                    }
                }
                int site = 0;
                try
                {
                    // Walks the site values from Castle down to Land; a set value at All or above
                    // returns at once (Castle or All), while lower set sites are summed as enum
                    // values and cast back.
                    ETModel.MultAbility multAbility = Ability.GetAbility(ETModel.AbilityTag.SkillTargetSite) as ETModel.MultAbility;
                    for (int i = (int)SkillSite.Castle; i >= (int)SkillSite.Land; i--)
                    {
                        if (multAbility.GetAbilityValue(i).int_value > 0)
                        {
                            if(i < (int)SkillSite.All)
                            {
                                site += i;
                            }
                            else
                            {
                                if(i == (int)SkillSite.Castle)
                                {
                                    return SkillSite.Castle;
                                }
                                return SkillSite.All;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    ETModel.Log.Error(e.ToString());
                }
                return (SkillSite)site;
            }
        }

        /// <summary>
        /// Each read draws from the battle's FightRandom, so extra reads shift later random rolls.
        /// The drawn index is stored for ArrowPrefab; a positive first entry means choosing from
        /// the config list, otherwise from the shared UnitAttrs list.
        /// </summary>
        public int AtkAttr
        {
            get
            {
                if (RefData.RandomAttrs.Length != 0)
                {
                    var random = BattleField.BattleInfo.FightRandom;
                    if (RefData.RandomAttrs[0] > 0)
                    {
                        m_AtkAttrIndex = random.Next(0, RefData.RandomAttrs.Length);
                        return RefData.RandomAttrs[m_AtkAttrIndex];
                    }
                    m_AtkAttrIndex = random.Next(0, ETModel.SingleComponent<CollectionUtil>.Instance.UnitAttrs.Count);
                    return ETModel.SingleComponent<CollectionUtil>.Instance.UnitAttrs[m_AtkAttrIndex];
                }
                // No random list means the fixed Attr is used and ArrowPrefab falls back to its
                // normal prefab.
                m_AtkAttrIndex = -1;
                return (int)Attr;
            }
        }

        public UnitForce Force
        {
            get { return RefData.GetUnitForce(); }
        }

        /// <summary>
        /// After dispose Cfg is null, so this logs and returns 0 instead of throwing.
        /// </summary>
        public int UnitId
        {
            get
            {
                if (Cfg == null)
                {
                    ETModel.Log.Error("获取空的单位！");
                    return 0;
                }
                return Cfg.UnitId;
            }
        }

        public long UnitIID
        {
            get
            {
                return Cfg.IID;
            }
            set
            {
                Cfg.IID = value;
            }
        }

        public int Star
        {
            get { return ETModel.SingleComponent<UnitHelper>.Instance.GetStar(Quality); }
        }

        public bool Lock => Cfg.Lock;

        public int ResonanceLevel
        {
            get { return Cfg.ResonanceLevel; }
            set { Cfg.ResonanceLevel = value; }
        }

        public int ResonanceLevelStep
        {
            get { return Cfg.ResonanceLevelStep; }
            set { Cfg.ResonanceLevelStep = value; }
        }

        public int ResonanceLimitLevel
        {
            get { return Cfg.ResonanceLimitLevel; }
            set { Cfg.ResonanceLimitLevel = value; }
        }

        public bool IsResonance
        {
            get
            {
                return Cfg.ResonanceLevel > 0;
            }
        }

        /// <summary>
        /// The higher of resonance level and own level wins, e.g. own 40 and resonance 60 reads as
        /// 60; the setter writes only Cfg.Level, so reading back after a set may still return the
        /// resonance level.
        /// </summary>
        public int Level
        {
            get
            {
                if (ResonanceLevel > Cfg.Level)
                {
                    return ResonanceLevel;
                }
                return Cfg.Level;
            }
            set { Cfg.Level = value; }
        }

        /// <summary>
        /// A positive resonance step always wins, without comparing it to the unit's own step.
        /// </summary>
        public int LevelStep
        {
            get
            {
                if (ResonanceLevelStep > 0)
                {
                    return ResonanceLevelStep;
                }
                return Cfg.LevelStep;
            }
            set { Cfg.LevelStep = value; }
        }

        /// <summary>
        /// A non-positive saved AI falls back to the config AI.
        /// </summary>
        public int UnitAi
        {
            get
            {
                if (Cfg.UnitAi <= 0)
                    return RefData.UnitAI;
                else
                    return Cfg.UnitAi;
            }
            set { Cfg.UnitAi = value; }
        }

        /// <summary>
        /// A non-positive saved quality falls back to the config quality.
        /// </summary>
        public int Quality
        {
            get
            {
                if (Cfg.Quality <= 0)
                {
                    return RefData.Quality;
                }
                else
                {
                    return Cfg.Quality;
                }
            }
        }
        public int Awaken => Cfg.Awaken;

     

        /// <summary>
        /// True only for units whose source is Boss or Gene; no Cfg gives false.
        /// </summary>
        public bool IsExerciseUnit()
        {
            if (Cfg == null)
                return false;
            return Cfg != null && ((UnitSource)Cfg.Type == UnitSource.Boss || (UnitSource)Cfg.Type == UnitSource.Gene);
        }

        /// <summary>
        /// Set from config by RefreshRefValue; for a main army RefreshChildNum and RefreshArmy then
        /// override them.
        /// </summary>
        public int ConfigNum { get; private set; }

        public int ConfigChild { get; private set; }

        /// <summary>
        /// A non-positive team shape falls back to 100; ShapeLv below computes the same value.
        /// </summary>
        public int Shape
        {
            get
            {
                var shape = TeamData.Shape;
                if (shape <= 0)
                    return 100;
                else
                    return shape;
            }
        }

        public int ShapeLv
        {
            get
            {
                var shape = TeamData.Shape;
                if (shape <= 0)
                    return 100;
                else
                    return shape;
            }
        }

        /// <summary>
        /// Starts as the config's first skill in RefreshRefValue and is replaced by the first built
        /// skill in RefreshSkills or by the child's first skill in RefreshArmy.
        /// </summary>
        public int MainSkill;
        public Fix3 ArrowOffset;
        public int Direct { get; set; }

        public int PriorityTeamNo { get; set; }
        public bool IsSummon { get; set; }
        public UnitJob UnitJob;
        public int Site;
        public UnitRace Race;
        /// <summary>
        /// Index chosen by the last AtkAttr read; -1 means no random attribute is active.
        /// </summary>
        private int m_AtkAttrIndex;
        private string m_ArrowPrefab;

        public int UnitAtkType;
        /// <summary>
        /// Both skill multipliers are fixed at one here.
        /// </summary>
        public Fix64 SkillUp => Fix64.one;
        public Fix64 NextSkillUp => Fix64.one;

        /// <summary>
        /// Picks the projectile prefab: the entry matching the last random attribute if the list
        /// has one, then the config prefab when no override is set, otherwise the override. A
        /// non-empty result is mapped through the skin list; an empty one returns string.Empty.
        /// </summary>
        public string ArrowPrefab
        {
            get
            {
                string name;
                if (m_AtkAttrIndex >= 0 && RefData.ArrowPrefabs.Length > m_AtkAttrIndex)
                {
                    name = RefData.ArrowPrefabs[m_AtkAttrIndex];
                }
                else if (string.IsNullOrEmpty(m_ArrowPrefab))
                {
                    name = RefData.ArrowPrefab;
                }
                else
                {
                    name = m_ArrowPrefab;
                }
                if (string.IsNullOrEmpty(name))
                {
                    return string.Empty;
                }
                else
                {
                    name = GetConfigSkinName(name);
                }
                return name;
            }
            set { m_ArrowPrefab = value; }
        }

        /// <summary>
        /// Master and mutiny state are cleared by Reset on every refresh.
        /// </summary>
        public long MasterID { get; set; }
        public int MasterSkill { get; set; }
        public long MutinyID { get; set; }
        public int MutinyDamage { get; set; }

        public bool InterruptAttack = false;
        public int TempCostHp;
        public long LastAttackIID;

        public bool Invincible { get; set; }
        public Action MutinyOverAction { get; set; }

        /// <summary>
        /// Set through SetParent; RefreshDynamic reads it to decide IsChildArmy.
        /// </summary>
        public UnitData ParentData;


        public UnitAttr Attr;

        /// <summary>
        /// Child count at the next castle level, set by RefreshChildNum and used by GetTotalLong to
        /// preview growth.
        /// </summary>
        protected int NextNum;

        public string AnimKey { get; protected set; }
        public string HitAnimKey { get; protected set; }

        /// <summary>
        /// Random land or air summons never report a life time; other units do when LifeTime is
        /// positive.
        /// </summary>
        public bool ExistLiveTime
        {
            get
            {
                SkillSubType summonType = (SkillSubType)BattleData.QueryInt("SummonType");
                if (summonType == SkillSubType.SummonRandomLand || summonType == SkillSubType.SummonRandomAir)
                {
                    return false;
                }
                return LifeTime > 0;
            }
        }

        public int Num
        {
            get { return ConfigNum; }
        }

        /// <summary>
        /// A single child data object shared by every child slot; GetTotalLong re-levels it for
        /// each slot index in turn.
        /// </summary>
        protected CommonUnitData Child;

        public bool RaceTeleport => Ability.CheckAbility(ETModel.AbilityTag.RaceTeleport);
        /// <summary>
        /// Any positive ability value counts as resisting hit back; RefreshConfigAttr seeds it at
        /// zero.
        /// </summary>
        public bool ResistHitBack => Ability.GetAbilityValue(ETModel.AbilityTag.ResistHitBack) > 0;

        public int AtkWave { get { return UnitAttr.GetInt("AtkWave"); } }

        public Fix64 AtkWaveTime
        {
            get
            {
                return RefData.WaveTime;
            }
        }

        /// <summary>
        /// Battle castles report a health value from the team; that value is a long and is narrowed
        /// by MathUtil.Long2Int.
        /// </summary>
        public int Hp
        {
            get
            {
                if (IsBattleCastle)  //是堡垒,返回队伍的血量
                {
                    if (TeamData == null)
                        return 0;
                    return MathUtil.Long2Int(TeamData.GetHp().Item2);
                }
                else
                {
                    return UnitAttr.GetInt("Hp");
                }
            }
        }

        /// <summary>
        /// Starts at 2 and adds the CritDamage attribute, buff 412 and, for guards in ladder
        /// battles, the ladder bonus; e.g. CritDamage 0.5 with no buff reads 2.5. GetAttrValue
        /// subtracts the 2 again.
        /// </summary>
        public Fix64 CritDamage
        {
            get
            {
                Fix64 value = Fix64.one;
                value += 1;
                value += UnitAttr.Get("CritDamage");
                value += GetBuffValue(412);

                if (IsGuard && InLadderBattle)
                {
                    value += UnitAttr.Get("LadderGuardCritDamage");
                }
                return value;
            }
        }

        public string Model => DisplayCfg.ConfigModel;

        public int ModelId
        {
            get
            {
                // A numeric model name is used as the id; anything else falls back to UnitId.
                if (int.TryParse(Model, out int modelId))
                    return modelId;
                return UnitId;
            }
        }

        public BattleCamp BattleCamp { get; set; }

        /// <summary>
        /// Any camp other than Player maps to Player as enemy; RealEnemyCamp below does the same
        /// with the real camp.
        /// </summary>
        public BattleCamp EnemyCamp
        {
            get
            {
                if (BattleCamp == BattleCamp.Player)
                    return BattleCamp.Enemy;
                return BattleCamp.Player;
            }
        }
        public BattleCamp RealCamp { get; set; }

        public BattleCamp RealEnemyCamp
        {
            get
            {
                if (RealCamp == BattleCamp.Player)
                    return BattleCamp.Enemy;
                return BattleCamp.Player;
            }
        }

        /// <summary>
        /// IsEnemy uses the camp set at creation, IsEnemyNow the current one.
        /// </summary>
        public bool IsEnemy => RealCamp == BattleCamp.Enemy;
        public bool IsEnemyNow => BattleCamp == BattleCamp.Enemy;

        public bool IsRight { get; set; }
        public bool IsRightNow { get; set; }

        /// <summary>
        /// Only a positive push is boosted, by buff 456 times 100; e.g. 5 with a buff of 0.2
        /// becomes 25, while zero and negative values pass through unchanged.
        /// </summary>
        public Fix64 GetHitBackValue(Fix64 value)
        {
            if (value > 0)
            {
                value += GetBuffValue(456) * 100;
            }
            return value;
        }

        /// <summary>
        /// Reads the initial value of the base attribute, so modifiers are ignored; an attack type
        /// other than Physical or Magic, or a missing attribute, gives 0.
        /// </summary>
        public int GetBaseAttack(ETModel.AtkType atkType)
        {
            string type = string.Empty;
            switch (atkType)
            {
                case ETModel.AtkType.Physical:
                    type = "Atn";
                    break;
                case ETModel.AtkType.Magic:
                    type = "Int";
                    break;
            }
            if (!string.IsNullOrEmpty(type))
            {
                ETModel.BaseAttr attr = UnitAttr.GetBaseAttr(type);
                if (attr == null)
                    return 0;
                return attr.Initial.Value.int_value;
            }
            return 0;
        }

        public int GetAttack(ETModel.AtkType atkType)
        {
            switch (atkType)
            {
                case ETModel.AtkType.Physical:
                    return UnitAttr.GetInt("Atn");
                case ETModel.AtkType.Magic:
                    return UnitAttr.GetInt("Int");
            }
            // For attack types other than Physical and Magic, battle castles still report their
            // Atn attribute; other units get 0.
            if (IsBattleCastle)  //是堡垒,返回队伍的
            {
                return Atn;
            }
            return 0;
        }

        public int GetDefend(ETModel.AtkType atkType)
        {
            switch (atkType)
            {
                case ETModel.AtkType.Physical:
                    return UnitAttr.GetInt("Def");
                case ETModel.AtkType.Magic:
                    return UnitAttr.GetInt("Res");
            }
            return 0;
        }

        /// <summary>
        /// Adds the generic DefendThrough to the type-specific value; e.g. DefThrough 0.1 plus
        /// DefendThrough 0.05 gives 0.15 for physical, and a None type gets 0.05 alone.
        /// </summary>
        public Fix64 GetDefendThrough(ETModel.AtkType atkType)
        {
            Fix64 value;
            switch (atkType)
            {
                case ETModel.AtkType.Physical:
                    value = DefThrough;
                    break;
                case ETModel.AtkType.Magic:
                    value = ResThrough;
                    break;
                default:
                    value = Fix64.zero;
                    break;
            }
            value += DefendThrough;
            return value;
        }

        /// <summary>
        /// Unlike GetDefendThrough, no generic term is added.
        /// </summary>
        public Fix64 GetNormalDefendThrough(ETModel.AtkType atkType)
        {
            Fix64 value;
            switch (atkType)
            {
                case ETModel.AtkType.Physical:
                    value = UnitAttr.Get("NormalDefThrough");
                    break;
                case ETModel.AtkType.Magic:
                    value = UnitAttr.Get("NormalResThrough");
                    break;
                default:
                    value = Fix64.zero;
                    break;
            }
            return value;
        }

        public Fix64 GetRaceDamage(int race)
        {
            Fix64 value = Fix64.zero;
            // The race's enum value becomes the sub key under ExtDamage.
            value += UnitAttr.Get("ExtDamage", AttrType.GetEnumType((UnitRace)race));
            return value;
        }

        /// <summary>
        /// Site values other than Air and Land add nothing; GetSiteDamageValue below follows the
        /// same rule.
        /// </summary>
        public Fix64 GetSiteDamage(int site)
        {
            Fix64 value = Fix64.zero;
            if (site == (int)SubUnitSite.Air)
            {
                value += UnitAttr.Get("ToAirDamage");
            }
            else if (site == (int)SubUnitSite.Land)
            {
                value += UnitAttr.Get("ToLandDamage");
            }
            return value;
        }

        public int GetSiteDamageValue(int site)
        {
            int value = 0;
            if (site == (int)SubUnitSite.Air)
            {
                value += UnitAttr.GetInt("ToAirDamageValue");
            }
            else if (site == (int)SubUnitSite.Land)
            {
                value += UnitAttr.GetInt("ToLandDamageValue");
            }
            return value;
        }

        /// <summary>
        /// Any site other than Land is read as Air, here and in GetSiteDodgeValue.
        /// </summary>
        public int GetSiteHitValue(int site)
        {
            if (site == (int)SubUnitSite.Land)
                return UnitAttr.GetInt("ToLandHitValue");
            return UnitAttr.GetInt("ToAirHitValue");
        }

        public int GetSiteDodgeValue(int site)
        {
            if (site == (int)SubUnitSite.Land)
                return UnitAttr.GetInt("ToLandDodgeValue");
            return UnitAttr.GetInt("ToAirDodgeValue");
        }

        /// <summary>
        /// Jobs map to consecutive buff ids from 374, e.g. job 2 reads buff 375; a job of zero or
        /// less gives 0.
        /// </summary>
        public Fix64 GetDodge(int job)
        {
            Fix64 value = Fix64.zero;
            if (job > 0)
                value += GetBuffValue(374 + job - 1);
            return value;
        }

        /// <summary>
        /// Damage reduction this unit gets against the target's job. Jobs above Summoner read buff
        /// 380 plus job minus 1; a summoner or summoned target reads buff 380.
        /// </summary>
        public Fix64 GetJobDamageDec(UnitData target)
        {
            Fix64 value = Fix64.zero;
            bool findSummoner = target.UnitJob == UnitJob.Summoner || target.IsSummon;
            int job = (int)target.UnitJob;
            if (job > (int)UnitJob.Summoner)
                value += GetBuffValue(380 + job - 1);
            else if (findSummoner)
                value += GetBuffValue(380);

            // Heroes and summons also take the direct job reduction, and a summoner or summoned
            // target overrides the job choice.
            if (IsHero || IsSummon)
            {
                Fix64 dirDec = Fix64.zero;
                switch (target.UnitJob)
                {
                    case UnitJob.Mage:
                        dirDec = UnitAttr.Get("MageFromReduce");
                        break;
                    case UnitJob.Archer:
                        dirDec = UnitAttr.Get("ArcherFromReduce");
                        break;
                    case UnitJob.Guardian:
                    case UnitJob.Vanguard:
                    case UnitJob.Supply:
                        dirDec = UnitAttr.Get("SupplyFromReduce");
                        break;
                }
                if (findSummoner)
                {
                    dirDec = UnitAttr.Get("SummonerFromReduce");
                }
                if (dirDec > Fix64.zero)
                {
                    // As an enemy in a job-fighting battle the reduction is capped by the target's
                    // matching ToDamage value times the config limit, chosen by this unit's own
                    // job; e.g. a reduction of 0.3 against a target MageToDamage of 0.2 with a
                    // limit of 1 becomes 0.2.
                    if (IsEnemy && CheckJobFightingBattle())
                    {
                        Fix64 limitValue = dirDec;
                        switch (UnitJob)
                        {
                            case UnitJob.Mage:
                                limitValue = target.UnitAttr.Get("MageToDamage");
                                break;
                            case UnitJob.Archer:
                                limitValue = target.UnitAttr.Get("ArcherToDamage");
                                break;
                            case UnitJob.Guardian:
                            case UnitJob.Vanguard:
                            case UnitJob.Supply:
                                limitValue = target.UnitAttr.Get("SupplyToDamage");
                                break;
                            default:
                                limitValue = target.UnitAttr.Get("SummonerToDamage");
                                break;
                        }
                        limitValue *= CommonConfig.EnemyJobFightingLimit;
                        if (dirDec > limitValue)
                            dirDec = limitValue;
                    }
                    // The final direct value is scaled by HeroSpiritChgPercent before being added.
                    value += dirDec * CommonConfig.HeroSpiritChgPercent;
                }
            }
            return value;
        }

        private bool CheckJobFightingBattle()
        {
            // A missing battle field counts as None and so is not a job-fighting battle.
            BattleType battleType = BattleField?.BattleType ?? BattleType.None;
            switch (battleType)
            {
                case BattleType.Tower:
                case BattleType.Expedition:
                case BattleType.ExpeditionDef:
                case BattleType.Banner:
                case BattleType.BannerGmae:
                case BattleType.BannerTreasure:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sums extra damage this unit deals to the target from the target's current state. Each
        /// status term pairs this unit's Damage stat with the target's Hurt stat and counts only
        /// when the sum is positive and the status is present.
        /// </summary>
        public Fix64 GetDamageByTarget(SubUnit target)
        {
            Fix64 value = Fix64.zero;
            Fix64 tdValue = DazeDamage + target.UnitData.UnitAttr.Get("DazeHurt");
            if (tdValue > 0 && target.BuffComponent.ExistBuff(BuffType.Dazy))
                value += tdValue;
            tdValue = BurnDamage + target.UnitData.UnitAttr.Get("BurnHurt");
            if (tdValue > 0 && target.BuffComponent.ExistBuff(BuffType.LastFire))
                value += tdValue;
            tdValue = FrozenDamage + target.UnitData.UnitAttr.Get("FrozenHurt");
            if (tdValue > 0 && target.BuffComponent.ExistBuff(BuffType.Frozen))
                value += tdValue;
            tdValue = SlowDamage + target.UnitData.UnitAttr.Get("SlowHurt");
            if (tdValue > 0 && target.BuffComponent.SlowDown)
                value += tdValue;
            // Compose bonuses of main type 0 from unit and team battle data are added here.
            value += GetCustomBuffValue(target, 0);
            // Unlike the status terms, AbnormalDamage is added whenever the target is in any
            // abnormal state, with no positive check.
            if (target.BuffComponent.InAbnormal)
                value += AbnormalDamage;
            tdValue = UnitAttr.Get("ControlDamage");
            if (tdValue > 0 && target.BuffComponent.InControl)
                value += tdValue;
            tdValue = BleedDamage;
            if (tdValue > 0 && target.BuffComponent.ExistBuff(BuffType.Bleeding))
                value += tdValue;
            // Scaled by how many abnormal states the target has, e.g. 0.05 with three states adds
            // 0.15.
            tdValue = AbnormalNumDamage;
            if (tdValue > 0 && target.BuffComponent.InAbnormal)
                value += tdValue * target.BuffComponent.InAbnormalNum;
            if (target.UnitData.Floor == 3)
                value += UnitAttr.Get("Floor3TargetDamage");

            // Mirrors GetJobDamageDec from the attacking side: the cap uses the target's
            // FromReduce value for this unit's job.
            if (IsHero || IsSummon)
            {
                Fix64 jobDamage = Fix64.zero;
                switch (target.UnitData.UnitJob)
                {
                    case UnitJob.Mage:
                        jobDamage = UnitAttr.Get("MageToDamage");
                        break;
                    case UnitJob.Archer:
                        jobDamage = UnitAttr.Get("ArcherToDamage");
                        break;
                    case UnitJob.Guardian:
                    case UnitJob.Vanguard:
                    case UnitJob.Supply:
                        jobDamage = UnitAttr.Get("SupplyToDamage");
                        break;
                }
                if (target.UnitData.UnitJob == UnitJob.Summoner || target.IsSummon)
                {
                    jobDamage = UnitAttr.Get("SummonerToDamage");
                }
                if (jobDamage > Fix64.zero)
                {
                    if (IsEnemy && CheckJobFightingBattle())
                    {
                        Fix64 limitValue = jobDamage;
                        switch (UnitJob)
                        {
                            case UnitJob.Mage:
                                limitValue = target.UnitAttr.Get("MageFromReduce");
                                break;
                            case UnitJob.Archer:
                                limitValue = target.UnitAttr.Get("ArcherFromReduce");
                                break;
                            case UnitJob.Guardian:
                            case UnitJob.Vanguard:
                            case UnitJob.Supply:
                                limitValue = target.UnitAttr.Get("SupplyFromReduce");
                                break;
                            default:
                                limitValue = target.UnitAttr.Get("SummonerFromReduce");
                                break;
                        }
                        limitValue *= CommonConfig.EnemyJobFightingLimit;
                        if (jobDamage > limitValue)
                            jobDamage = limitValue;
                    }
                    value += jobDamage * CommonConfig.HeroSpiritChgPercent;
                }
            }
            // Always zero here because GetExtAttrValue returns zero.
            value += target.UnitData.GetExtAttrValue(target.UnitAttr, "ExtHurt", this);
            return value;
        }

        /// <summary>
        /// Sums the unit's own compose list and its team's list; a null target, target buff
        /// component or battle data gives zero.
        /// </summary>
        public Fix64 GetCustomBuffValue(SubUnit target, int mainType)
        {
            if (target == null || target.BuffComponent == null || BattleData == null)
                return Fix64.zero;
            return Fix64.zero + GetCustomBuffValue(BattleData.ComposeBattleAttrs, target, mainType) +
                GetCustomBuffValue(TeamData?.BattleData?.ComposeBattleAttrs, target, mainType);
        }

        public Fix64 GetCustomBuffValue(List<ComposeBattleAttr> fullDict, SubUnit target, int mainType)
        {
            Fix64 value = Fix64.zero;
            if (fullDict == null)
                return value;
            // The count is checked again each step so a list that shrinks during the loop ends the
            // loop instead of indexing past its end.
            var count = fullDict.Count;
            for (int i = 0; i < count; i++)
            {
                if (fullDict.Count <= i)
                    break;
                var item = fullDict[i];
                // Entries apply only for the requested main type and when this unit matches the
                // entry's unit filter.
                if (item.Type == mainType && MatchExtType((ExtAttrType)item.UnitMatchType))
                {
                    var conditionType = item.ConditionType;
                    var id = item.ComposeId;
                    var longId = item.LongComposeId;
                    var rate = item.Value;
                    // Condition 100 checks a buff type and 102 any buff in GanDianList; 103
                    // compares the target's RealDamageType skill id with the entry's long id, and
                    // 101 needs the named battle value to be positive.
                    if (conditionType == 100)
                    {
                        if (target.BuffComponent.ExistBuff((BuffType)id))
                            value += rate;
                    }
                    else if (conditionType == 102)
                    {
                        if (target.BuffComponent.ExistBuff(ETModel.SingleComponent<BattleValueComponent>.Instance.GanDianList))
                            value += rate;
                    }
                    else if (conditionType == 103)
                    {
                        if (longId > 0 && target.BattleData.QuerySkillId("RealDamageType") == longId)
                            value += rate;
                    }
                    else if (conditionType == 101)
                    {
                        var key = ETModel.SingleComponent<BattleValueComponent>.Instance.Int2Str(id);
                        if (target.BattleData.QueryFix64(key) > Fix64.zero)
                            value += rate;
                    }
                    else if (conditionType == 104)
                    {
                        // Condition 104 scales by a counter: with a positive id it reads the
                        // target's group for key 100 with that id, multiplied by 1 for value
                        // attributes and by 100 otherwise, e.g. 0.03 becomes 3 and times a rate of
                        // 0.02 gives 0.06; a missing group gives zero.
                        Fix64 counter;
                        if (id > 0)
                        {
                            var subAttrConfig = AttrConfigCategory.Instance.GetConfig(item.ComposeKey);
                            var unitAttrKey = AttrType.BuildKey(100, id);
                            var unitValue = subAttrConfig?.IsValue ?? false ? Fix64.one : Fix64.hundred;
                            counter = unitValue * target.BattleData.Groups?.GetGroup(unitAttrKey)?.GetValue(item.ComposeKey) ?? Fix64.zero;
                        }
                        else
                        {
                            var subKey = ETModel.SingleComponent<BattleValueComponent>.Instance.Int2Str(id);
                            counter = target.BattleData.QueryFix64(subKey);
                        }
                        if (counter > Fix64.zero)
                            value += counter * rate;
                    }
                    else if (conditionType == 105)
                    {
                        // Conditions 105 to 107 use the target team's battle hero count: 105
                        // scales by it, 106 needs more than the id and 107 fewer.
                        var counter = target.TeamData?.GetBattleHerosCount(false) ?? 0;
                        if (counter > 0)
                            value += counter * rate;
                    }
                    else if (conditionType == 106)
                    {
                        if ((target.TeamData?.GetBattleHerosCount(false) ?? 0) > id)
                            value += rate;
                    }
                    else if (conditionType == 107)
                    {
                        if ((target.TeamData?.GetBattleHerosCount(false) ?? 0) < id)
                            value += rate;
                    }
                    else
                    {
                        // Other condition types need an active buff with the id: 0 adds the rate
                        // once, 1 per stack, 2 only at max stacks, and any other type adds
                        // nothing.
                        var buff = target.BuffComponent?.GetBuff(id);
                        if (buff == null || !buff.IsActive)
                            continue;
                        switch (conditionType)
                        {
                            case 1: value += rate * buff.RefCounter.RefCount; break;
                            case 0: value += rate; break;
                            case 2:
                                if (buff.RefCounter.RefCount >= buff.MaxCount)
                                    value += rate;
                                break;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Sums the raw values of entries matching the main type, unit filter and sub id, from the
        /// team list when isTeam is set; a positive conditionType also requires an equal entry
        /// condition.
        /// </summary>
        public Fix64 GetCustomBuffValueEx(int mainType, int subId, bool isTeam = false, int conditionType = 0)
        {
            var fullDict = isTeam ? TeamData?.BattleData?.ComposeBattleAttrs : BattleData.ComposeBattleAttrs;
            Fix64 value = Fix64.zero;
            if (fullDict == null)
                return value;
            var count = fullDict.Count;
            for (int i = 0; i < count; i++)
            {
                if (fullDict.Count <= i)
                    break;
                var item = fullDict[i];
                if (item.Type == mainType && MatchExtType((ExtAttrType)item.UnitMatchType))
                {
                    if (conditionType > 0 && conditionType != item.ConditionType)
                        continue;
                    if (item.ComposeId == subId)
                    {
                        value += item.Value;
                    }
                }
            }
            return value;
        }

        public bool IsReinforcements => BattleData.QueryBoolean("IsReinforcements");

        public bool CantRelive => BattleData.QueryBoolean("CantRelive");
        /// <summary>
        /// These threshold damage lookups all delegate to BattleData.
        /// </summary>
        public Fix64 GetLowHpSelfDamage(int lowHp)
        {
            return BattleData.GetLowHpSelfDamage(lowHp);
        }
        public Fix64 GetHighHpSelfDamage(int highHp)
        {
            return BattleData.GetHighHpSelfDamage(highHp);
        }
        public Fix64 GetLowHpDamage(int lowHp)
        {
            return BattleData.GetLowHpDamage(lowHp);
        }
        public Fix64 GetHighHpDamage(int highHp)
        {
            return BattleData.GetHighHpDamage(highHp);
        }
        public Fix64 GetLowDistDamage(Fix64 dist)
        {
            return BattleData.GetLowDistDamage(dist);
        }

        public Fix64 GetHighDistDamage(Fix64 dist)
        {
            return BattleData.GetHighDistDamage(dist);
        }

        /// <summary>
        /// No skills or a zero attribute gives false; otherwise the unit is immune when its
        /// config's immunity skill for that attribute is among its skills.
        /// </summary>
        public bool GetAttrImmunity(UnitAttr attr)
        {
            if (BattleData.Skills == null || attr == 0)
                return false;
            return BattleData.Skills.ContainsKey(RefData.GetImmunityId(attr));
        }

        /// <summary>
        /// Sums the tag's value over every category the target falls into: race, job, attack type,
        /// unit type, close or range, hero, floor and summon, so one target can match several sub
        /// keys at once.
        /// </summary>
        public Fix64 GetAbilityValue(SubUnit target, ETModel.AbilityTag tag)
        {
            if (target?.UnitData == null || Ability == null)
                return new Fix64(0);
            var value = Fix64.zero;
            var targetUnitData = target.UnitData;
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.RefData.UnitRace));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.RefData.UnitJob));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.RefData.AtkType));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.RefData.UnitType));
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.IsClose ? UnitAtkKind.Close : UnitAtkKind.Range));
            if (targetUnitData.IsHero)
            {
                value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(UnitType.Hero));
            }
            value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(targetUnitData.Floor));
            if (targetUnitData.IsSummon)
            {
                value += Ability.GetAbilityValue(tag, AttrType.GetEnumType(109001));
            }
            return value;
        }

        /// <summary>
        /// Registers a behaviour and every behaviour listed in its ExtBehaveIds, recursively.
        /// includeSelf only controls the root: nested ids are always registered, and an unknown id
        /// does nothing.
        /// </summary>
        public void RefreshBehave(string behaveId, bool includeSelf = true)
        {
            NPBehaveData behaveData = ETModel.SingleComponent<BehaviourComponent>.Instance?.GetBehaveData(behaveId, false);
            if (behaveData == null)
                return;
            if (includeSelf)
                BattleData.UpdateBehave(behaveId);
            BehaveInfo info = behaveData.args as BehaveInfo;
            if (info?.ExtBehaveIds != null && info.ExtBehaveIds.Count > 0)
            {
                for (int i = 0; i < info.ExtBehaveIds.Count; i++)
                {
                    RefreshBehave(info.ExtBehaveIds[i], true);
                }
            }
        }

        /// <summary>
        /// Heroes, components and armies build their numbered skills from a base id: the child id
        /// times 100 for a main army, otherwise UnitId times 100.
        /// </summary>
        private void RefreshSkills()
        {
            int startIndex = 0;
            if (IsHero || IsComponent || IsArmy)
            {
                startIndex = 1;
                int baseId = IsMainArmy ? RefData.Child * 100 : UnitId * 100;
                int maxSkillNum = IsHero ? UnitLvConfigCategory.Instance.GetMaxSkillNum(RefData.Quality, RefData.GetUnitForce()) : 1;
                for (int index = 1; index <= maxSkillNum; index++)
                {
                    // Heroes take each skill's level from the level config; other units take one
                    // level from quality.
                    int skillLv = IsHero ? UnitLvConfigCategory.Instance.GetSkillLv(index, Level, RefData.Quality, UnitId, Awaken, Quality) : GlobalConstant.GetPartSkillLevel(Quality);
                    if (skillLv <= 0)
                        continue;
                    int skillId = 0;
                    // Steps the level down until a config exists, e.g. base 120300, index 2, level
                    // 5 tries level 5 of 120302, then 4, and skips the skill if no level down to 1
                    // exists.
                    do
                    {
                        skillId = SkillHelper.GetSkillId(baseId + index, skillLv);
                        if (UnitSkillConfigCategory.Instance.GetSkill(skillId) != null)
                            break;
                        skillLv--;
                    } while (skillLv > 0);
                    if (skillLv > 0)
                    {
                        // The first numbered skill becomes MainSkill.
                        if (index == 1)
                            MainSkill = skillId;
                        AddSkill(skillId, true);
                    }
                }
            }
            // Units that built numbered skills start at index 1, so the config's first skill is
            // skipped for them.
            int[] skills = RefData.Skills;
            for (int i = startIndex; i < skills.Length; i++)
            {
                AddSkill(skills[i], true);
            }
            // Attack kind ids above 9 are treated as skill ids.
            if (UnitAtkType > 9)
            {
                AddSkill(UnitAtkType, true);
            }
            RefreshSkillFeature();
        }

        /// <summary>
        /// A skill id without config is treated as a behaviour key. Otherwise its behaviour's
        /// nested ids are registered, the skill is counted when includeSelf is set, and every id in
        /// its AddSkill list is added recursively.
        /// </summary>
        public void AddSkill(int skillId, bool includeSelf = true)
        {
            UnitSkillConfig config = UnitSkillConfigCategory.Instance.Get(skillId);
            if (config == null)
            {
                RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(skillId), true);
                return;
            }
            if (!string.IsNullOrEmpty(config.BehaviorId))
                RefreshBehave(config.BehaviorId, false);
            if (includeSelf)
                BattleData.UpdateSkills(skillId, 1, true);
            if (config.Other == null)
                return;
            int[] addSkills = config.Other.QueryIntArray("AddSkill", false);
            if (addSkills != null && addSkills.Length > 0)
            {
                for (int i = 0; i < addSkills.Length; i++)
                {
                    AddSkill(addSkills[i], true);
                }
            }
        }

        /// <summary>
        /// Applies passive features: skills with a positive count, skill type 0 and no impact
        /// effects push their FeatureData into this unit's battle data or, for a non-zero target,
        /// the team's.
        /// </summary>
        private void RefreshSkillFeature()
        {
            if (BattleData.Skills == null)
                return;
            foreach (var pair in BattleData.Skills)
            {
                if (pair.Value <= 0)
                    continue;
                UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(pair.Key);
                if (config == null)
                {
                    ETModel.Log.Error($"[{ETModel.SingleComponent<UnitHelper>.Instance.GetUnitFullName(UnitId)}]配置了错误的技能ID{pair.Key}\n{TeamData?.Data}");
                    continue;
                }
                if (config.SkillType != 0 || config.ImpactEffects.Length != 0)
                    continue;
                ETModel.DData featureData = config.Other.QueryData("FeatureData");
                if (featureData == null || featureData.Count <= 0)
                    continue;
                FeatureTarget featureTarget = (FeatureTarget)config.Other.QueryInt("FeatureTarget", 0);
                BattleData targetData;
                if (featureTarget == 0)
                {
                    targetData = BattleData;
                }
                else
                {
                    // Enemy-team binding is refused here with an error.
                    if (featureTarget == FeatureTarget.BindEnemyTeam)
                    {
                        ETModel.Log.Error("绑定敌方队伍的属性，必须设置在上阵触发该效果！");
                        continue;
                    }
                    targetData = TeamData.BattleData;
                }
                PrintFeatureLog(featureData, config, featureTarget);
                ETModel.SingleComponent<UnitHelper>.Instance.Feature_RefOther(targetData, 0, this, featureData, config, Fix64.one);
            }
        }

        /// <summary>
        /// Empty here, so the call in RefreshSkillFeature has no effect.
        /// </summary>
        public void PrintFeatureLog(ETModel.DData featureData, UnitSkillConfig skillConfig, FeatureTarget featureTarget)
        {

        }

        /// <summary>
        /// Clones the config through its data, lets the action edit the copy and builds a new
        /// config tagged with the source's main id; a null config or action returns the input as
        /// is.
        /// </summary>
        public UnitSkillConfig CopySkill(UnitSkillConfig config, Action<ETModel.DData> action)
        {
            if (config == null || action == null)
                return config;
            var data = new ETModel.DData();
            config.CopyDB(data);
            action(data);
            UnitSkillConfig copy = UnitSkillConfigCategory.Instance.Create(data);
            copy.SetExtra(config.MainID);
            return copy;
        }

        /// <summary>
        /// Same as RefreshSkills except that the first numbered skill may take its base id from the
        /// home-guard hero config.
        /// </summary>
        private void RefreshHomeGuardSkills()
        {
            int startIndex = 0;
            if (IsHero || IsComponent || IsArmy)
            {
                startIndex = 1;
                int baseId = IsMainArmy ? RefData.Child * 100 : UnitId * 100;
                int maxSkillNum = IsHero ? UnitLvConfigCategory.Instance.GetMaxSkillNum(RefData.Quality, RefData.GetUnitForce()) : 1;
                for (int index = 1; index <= maxSkillNum; index++)
                {
                    int skillLv = IsHero ? UnitLvConfigCategory.Instance.GetSkillLv(index, Level, RefData.Quality, UnitId, Awaken, Quality) : GlobalConstant.GetPartSkillLevel(Quality);
                    if (skillLv <= 0)
                        continue;
                    int skillId = 0;
                    do
                    {
                        skillId = baseId + index;
                        if (index == 1)
                        {
                            int mainSkill = HomeGuardHeroConfigCategory.Instance.GetMainSKill(UnitId);
                            if (mainSkill > 0)
                                skillId = mainSkill;
                        }
                        skillId = SkillHelper.GetSkillId(skillId, skillLv);
                        if (UnitSkillConfigCategory.Instance.GetSkill(skillId) != null)
                            break;
                        skillLv--;
                    } while (skillLv > 0);
                    if (skillLv > 0)
                    {
                        if (index == 1)
                            MainSkill = skillId;
                        AddSkill(skillId, true);
                    }
                }
            }
            int[] skills = RefData.Skills;
            for (int i = startIndex; i < skills.Length; i++)
            {
                AddSkill(skills[i], true);
            }
            if (UnitAtkType > 9)
            {
                AddSkill(UnitAtkType, true);
            }
            RefreshSkillFeature();
        }

        /// <summary>
        /// Zero here, so every buff-based term in this class is zero unless a subclass overrides
        /// it.
        /// </summary>
        public virtual Fix64 GetBuffValue(int type)
        {
            return Fix64.zero;
        }

        public virtual int GetBuffIntValue(int type)
        {
            return 0;
        }

        /// <summary>
        /// Type 0 matches any unit. Summon, attack-range and site filters are checked directly;
        /// other types are resolved to race, job, unit type, floor or column enums, and any other
        /// kind fails.
        /// </summary>
        public bool MatchExtType(ExtAttrType type)
        {
            if (type == 0)
                return true;
            bool match = false;
            switch (type)
            {
                case ExtAttrType.SP_Summon:
                    match = IsSummon;
                    break;
                case ExtAttrType.AtkKind_Close:
                    match = IsClose;
                    break;
                case ExtAttrType.AtkKind_Remote:
                    match = !IsClose;
                    break;
                case ExtAttrType.US_Land:
                    match = Site == (int)SubUnitSite.Land;
                    break;
                case ExtAttrType.US_Air:
                    match = Site == (int)SubUnitSite.Air;
                    break;
                default:
                    object enumValue = AttrType.GetEnum(type);
                    if (enumValue is UnitRace race)
                    {
                        match = Race == race;
                    }
                    else if (enumValue is UnitJob job)
                    {
                        match = UnitJob == job;
                        // A Summoner job filter also accepts summoned units of other jobs.
                        if (job == UnitJob.Summoner)
                            match = match || IsSummon;
                    }
                    else if (enumValue is UnitType unitType)
                    {
                        match = MathUnitType(unitType);
                    }
                    else if (enumValue is UnitFloor floor)
                    {
                        match = Floor == (int)floor;
                    }
                    else if (enumValue is UnitColumn column)
                    {
                        match = Column == (int)column;
                    }
                    break;
            }
            return match;
        }

        /// <summary>
        /// Matches the config type, or Hero for hero units, or Summon for summoned units.
        /// </summary>
        public bool MathUnitType(UnitType unitType)
        {
            if (RefData.UnitType == unitType)
                return true;
            if (unitType == UnitType.Hero && RefData.IsHero)
                return true;
            if (unitType == UnitType.Summon && IsSummon)
                return true;
            return false;
        }

        /// <summary>
        /// The AllSite config flag matches everything; otherwise the site must equal the skill site
        /// or be 4, and a skill site of All matches any site except 3.
        /// </summary>
        public bool MatchSite(SkillSite skillSite)
        {
            if (RefData.Other.QueryBoolean("AllSite", false))
                return true;
            int site = Site;
            bool match = (int)skillSite == site || site == 4;
            if (!match && site != 3)
                match = skillSite == SkillSite.All;
            return match;
        }

        public bool MatchFloor(int floor)
        {
            // LimitFloor 0 means no floor limit.
            int limitFloor = RefData.Other.QueryInt("LimitFloor", 0);
            if (limitFloor == 0)
                return true;
            return limitFloor == floor;
        }

        /// <summary>
        /// Adjusts the effect counters by one per call, e.g. adding AttrDown raises BadCount and
        /// AttrDownCount; removing an effect needs the same type with isAdd false to balance.
        /// </summary>
        public void SetEffectType(EffectType effectType, bool isAdd)
        {
            if (effectType == EffectType.None)
                return;
            var delta = isAdd ? 1 : -1;
            switch (effectType)
            {
                case EffectType.Good:
                case EffectType.Shield:
                case EffectType.LastCure:
                    Ability.AddAbility(ETModel.AbilityTag.Multi_GoodCount, delta);
                    break;
                case EffectType.AttrUp:
                    Ability.AddAbility(ETModel.AbilityTag.Multi_GoodCount, delta);
                    Ability.AddAbility(ETModel.AbilityTag.Multi_AttrUpCount, delta);
                    break;
                case EffectType.Bad:
                case EffectType.Control:
                    Ability.AddAbility(ETModel.AbilityTag.Multi_BadCount, delta);
                    Ability.AddAbility(ETModel.AbilityTag.Multi_InAbnormalCount, delta);
                    break;
                case EffectType.AttrDown:
                    Ability.AddAbility(ETModel.AbilityTag.Multi_BadCount, delta);
                    Ability.AddAbility(ETModel.AbilityTag.Multi_AttrDownCount, delta);
                    break;
                case EffectType.LastDamage:
                    Ability.AddAbility(ETModel.AbilityTag.Multi_BadCount, delta);
                    Ability.AddAbility(ETModel.AbilityTag.Multi_LastDamageCount, delta);
                    Ability.AddAbility(ETModel.AbilityTag.Multi_InAbnormalCount, delta);
                    break;
            }
        }

        /// <summary>
        /// Applies explicit stat overrides from data. The attack override is written only when data
        /// contains Hp.
        /// </summary>
        public void SetSpecialValue(ETModel.DData data,bool log=true)
        {
            if (data == null)
                return;
            if (data.ContainsKey("Hp"))
            {
                Fix64 atn = (Fix64)data.QueryInt("Atn", 0);
                Fix64 intValue = (Fix64)data.QueryInt("Int", 0);
                Fix64 atk;
                // If either stat equals Fix64._one that value is used; otherwise the larger one,
                // and zero writes nothing.
                if(atn == Fix64._one || intValue == Fix64._one)
                {
                    atk = Fix64._one;
                }
                else
                {
                    atk = Fix64.Max(atn, intValue);
                }
                if (atk != Fix64.zero)
                {
                    // Magic units receive the value as Int, every other type as Atn.
                    if (AtkType == ETModel.AtkType.Magic)
                    {
                        BattleData.SetSpecialAttr("Int", atk);
                    }
                    else
                    {
                        BattleData.SetSpecialAttr("Atn", atk);
                    }
                }              
            }
            BattleData.SetSpecialAttr("Hp", data);
            BattleData.SetSpecialAttr("Def", data);
            BattleData.SetSpecialAttr("Res", data);
            BattleData.SetSpecialAttr("AtkSpeed", data);
            BattleData.SetSpecialAttr("Crit", data, false, true);
            BattleData.SetSpecialAttr("HitValue", data);
            BattleData.SetSpecialAttr("DodgeValue", data);
        }

        /// <summary>
        /// Summon-release skills, a null config and a unit without SubUnit all give zero cooldown;
        /// heroes add SkillCDAdd to the base.
        /// </summary>
        public Fix64 GetSkillCD(UnitSkillConfig config, Fix64 skillCD)
        {
            if (config == null || SubUnit == null)
                return Fix64.zero;
            if (config.SkillReleaseType >= SkillReleaseType.Summon)
                return Fix64.zero;

            Fix64 cd = skillCD;
            if (IsHero)
            {
                cd += SkillCDAdd;
            }
            Fix64 cdPercent = Fix64.zero;
            Fix64 cdDec = Fix64.zero;
            // Guards get different rules: a main-passive skill divides by one plus buff 319 when
            // that sum is positive and uses the SkillFixedCDZero ability as its percent.
            if (IsGuard)
            {
                if (config.SkillReleaseType == SkillReleaseType.MainPassive)
                {
                    cdPercent = (1 + GetBuffValue(319));
                    if(cdPercent > 0)
                    {
                        cd /= cdPercent;  //由于战斗数据没有导出加成相关属性，所以加成的这部分在这里进行计算
                    }
                    cdPercent = Ability.GetAbilityValue(ETModel.AbilityTag.SkillFixedCDZero);
                }
                else if(skillCD > 0)
                {
                    cdPercent = Fix64.zero;
                    cdPercent += SkillCD;
                    cd -= SkillFixCD;
                    if (cdPercent < 0)
                        cdPercent = Fix64.zero;
                    else if (cdPercent.flt_value > 0.45f)
                        cdPercent = Fix64.New(0.45f);
                }

                cdDec += UnitAttr.Get("SkillCDDec");
            }
            cdDec += GetBuffValue(459);
            // Example for a guard with base 10, SkillFixCD 1, SkillCD 0.6 clamped to 0.45 and
            // SkillCDDec 0.1: 9 times 0.55 times 1.1 gives 5.445.
            return cd * (1 - cdPercent) * (1 + cdDec);
        }

        /// <summary>
        /// Rewrites the name only when the unit's current model differs from the config model and
        /// appears in the skin list.
        /// </summary>
        public string GetSkinName(string name, List<string> skins)
        {
            if (!string.IsNullOrEmpty(name) && skins != null && skins.Count > 0 && RefData.Model != Model && skins.Contains(Model))
            {
                name = SimpleString.GetString(Model, name);
            }
            return name;
        }

        /// <summary>
        /// Returns the model to sync under the same test as GetSkinName, otherwise null.
        /// </summary>
        public string GetSyncSkin(List<string> skins)
        {
            if (skins != null && skins.Count > 0 && RefData.Model != Model && skins.Contains(Model))
            {
                return Model;
            }
            return null;
        }

        /// <summary>
        /// Skins come from the config's SkinEffects list; no list leaves the name unchanged.
        /// </summary>
        public string GetConfigSkinName(string name)
        {
            List<string> skins = RefData.Other.QueryStringList("SkinEffects");
            if (skins != null && skins.Count > 0)
            {
                name = GetSkinName(name, skins);
            }
            return name;
        }

        /// <summary>
        /// Reset has to come before the data load so the new battle data exists before DoRefresh
        /// fills it.
        /// </summary>
        public void Refresh(ETModel.DData data, bool team = false)
        {
            Reset();
            Cfg.Refresh(data);
            DoRefresh(team);
        }

        /// <summary>
        /// Reloads from the current Cfg; RefreshArmy and OnCreateChild use this after setting
        /// UnitId directly.
        /// </summary>
        public void Refresh(bool team = false)
        {
            Reset();
            DoRefresh(team);
        }

        /// <summary>
        /// UnitAttr is created once and re-initialised on each refresh, with a rule for the current
        /// floor and, for summons, for sub key 109001.
        /// </summary>
        protected virtual void DoRefresh(bool team = false)
        {

            RefreshRefValue();

            if (UnitAttr == null)
                UnitAttr = new CharacterAttr(RefData);
            UnitAttr.Init();
            UnitAttr.AddRule(ETModel.AttrRule.Create(AttrType.GetEnumType(Floor)));

            if (IsSummon)
            {
                UnitAttr.AddRule(ETModel.AttrRule.Create(109001));
            }

            RefreshAttributes();
            RefreshData(team);
        }

        /// <summary>
        /// RefreshDynamic follows RefreshRefValue so the dynamic flags see the reloaded config, and
        /// team attributes come after the unit's own.
        /// </summary>
        protected void RefreshData(bool team = false)
        {
            RefreshRefValue();

            RefreshDynamic();

            RefreshConfigLevel();

            RefreshAttr();

            RefreshTeamAttr();

            if (team)
                RefreshTeam();
        }

        /// <summary>
        /// Copies per-unit config values onto the instance; a missing config is logged.
        /// </summary>
        private void RefreshRefValue()
        {
            if (RefData == null)
            {
                ETModel.Log.Error($"出现配置表不存英灵{UnitId}");
            }
            UnitJob = RefData.UnitJob;
            Attr = RefData.UnitAttr;
            UnitAtkType = RefData.UnitAtkType;
            // MainSkill starts as the config's first skill, or 0 when none is listed.
            MainSkill = RefData.Skills.Length > 0 ? RefData.Skills[0] : 0;
            ConfigNum = RefData.Num;
            ConfigChild = RefData.Child;
            ArrowOffset = FixHelper.Array2Vector(RefData.ArrowOffset);
            DisplayCfg.RefreshModels(GrowConfig.Model);
        }

        /// <summary>
        /// Main armies refresh their child count and army child; other units refresh their model
        /// and dress.
        /// </summary>
        protected void RefreshConfigLevel()
        {
            if (IsMainArmy)
            {
                RefreshChildNum();
                RefreshArmy();
            }
            else
            {
                RefreshConfigModel();
                RefreshDress();
            }
        }

        public void RefreshTeam()
        {
            RefreshShapeModel();
        }

        /// <summary>
        /// Home-guard variant of DoRefresh: shape model first, no summon rule and home-guard base
        /// attributes.
        /// </summary>
        protected virtual void DoRefreshHomeGuard(bool team = false)
        {
            RefreshShapeModel();
            RefreshRefValue();
            if (UnitAttr == null)
                UnitAttr = new CharacterAttr(RefData);
            UnitAttr.Init();
            UnitAttr.AddRule(ETModel.AttrRule.Create(AttrType.GetEnumType(Floor)));

            RefreshHomeGuardAttributes();
            RefreshHomeGuardData(team);
        }

        /// <summary>
        /// Unlike RefreshData, growth, equipment and other attribute sources are skipped, and no
        /// team attributes are applied.
        /// </summary>
        protected void RefreshHomeGuardData(bool team = false)
        {
            RefreshRefValue();

            RefreshDynamic();

            RefreshConfigLevel();

            RefreshConfigAttr();

            RefreshHomeGuardAttr();

            RefreshHomeGuardSkills();

            if (team)
                RefreshTeam();
        }

        /// <summary>
        /// Guards scale start values by level, e.g. StartHp 1000 plus UpHp 50 at level 10 gives
        /// 1500, written to group 30 over the home-guard base; units with neither attack type get
        /// no attack value.
        /// </summary>
        private void RefreshHomeGuardAttr()
        {
            if (IsGuard)
            {
                HomeGuardAttrConfig homeGuardAttrConfig = HomeGuardAttrConfigCategory.Instance.GetConfig(Quality);
                int startAtk = homeGuardAttrConfig?.StartAtk ?? 0;
                int startHp = homeGuardAttrConfig?.StartHp ?? 0;
                startAtk += (homeGuardAttrConfig?.UpAtk ?? 0) * Level;
                startHp += (homeGuardAttrConfig?.UpHp ?? 0) * Level;
                Groups.SetGroupValue(30, "Hp", startHp, true);
                switch (AtkType)
                {
                    case AtkType.Physical:
                        Groups.SetGroupValue(30, "Atn", startAtk, true);
                        break;
                    case AtkType.Magic:
                        Groups.SetGroupValue(30, "Int", startAtk, true);
                        break;
                }
            }
        }

        /// <summary>
        /// 刷新其它属性
        /// </summary>
        private void RefreshTeamAttr()
        {
            // Skipped when the team has no groups or in Explore battles; summons take team groups
            // through FilterSummon.
            if (TeamData?.Groups == null || TeamData.BattleType == BattleType.Explore)
                return;
            TeamData.RefreshBattleUnitBaseAttr(this);
            if (IsSummon)  //召唤物
            {
                UnitAttr.RefreshGroup(TeamData.Groups, FilterSummon);
            }
            else
            {
                UnitAttr.RefreshGroup(TeamData.Groups);
            }

        }

        /// <summary>
        /// Returns true for keys with no attribute config, and for keys bound to a summon attribute
        /// that are not ext keys or whose ext sub key is not 109001; false otherwise.
        /// </summary>
        private bool FilterSummon(string key)
        {
            var fullAttrConfig = AttrConfigCategory.Instance.GetFullConfig(key);
            AttrConfig config = fullAttrConfig.Item1;
            if (config == null)
                return true;
            if (AttrConfig.SummonBindAttrs.Contains(config.BindAttr) || AttrConfig.SummonExtAttrs.Contains(config.BindAttr))
            {
                if (!fullAttrConfig.Item2)
                    return true;
                var extConfig = ExtAttrConfigCategory.Instance.GetConfig(key);
                if (extConfig == null || extConfig.SubKey != 109001)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Skills are added after the attribute sources above them and before zodiac, collection,
        /// holy vault, drone and hero spirit skills.
        /// </summary>
        private void RefreshAttr()
        {
            RefreshConfigAttr();
            RefreshGrowAttr();
            RefreshUnitEquipsAttr();
            RefreshEmbleAttrAndSkill();
            RefreshHolyItemAttrAndSkill();
            RefreshThroneAttrAndSkill();
            RefreshDressAttr();
            RefreshAwakenAttr();
            RefreshSkills();
            RefreshZodiacAttrAndSkill();
            RefreshCollectionSkill();
            RefreshHolyVaultSkill();
            RefreshDroneSkill();
            RefreshHeroSpiritSkill();
        }

        private void RefreshConfigAttr()
        {
            BattleData.IsAtkUnit = RefData.Atn > 0 || RefData.Int > 0;
            BattleData.CfgAtkSpeed = RefData.AtkSpeed;

            // The config attack site seeds the SkillTargetSite ability that SkillSite reads.
            Ability.AddAbility(ETModel.AbilityTag.SkillTargetSite, RefData.AtkSite, Fix64.one);

            // Seeded at zero so the ResistHitBack tag exists before buffs change it.
            Ability.AddAbility(ETModel.AbilityTag.ResistHitBack, Fix64.zero);

            // PvP battles use separate hatred and defy values.
            BattleData.Hatred = BattleField.IsPvP ? RefData.HatredPvP : RefData.Hatred;
            BattleData.Defy = BattleField.IsPvP ? RefData.DefyPvP : RefData.Defy;

            RefData.Buffs.Foreach((value) =>
            {
                BattleData.Buffs.RefreshAllBuff(value, false);
            });
        }

        /// <summary>
        /// Base stats are always written to group 30; the Ex stats are written only when non-zero,
        /// so they stay untouched outside enemy growth.
        /// </summary>
        protected void RefreshGrowAttr()
        {
            SetConfigAttr("Hp");
            SetConfigAttr("Atn");
            SetConfigAttr("Int");
            SetConfigAttr("Def");
            SetConfigAttr("Res");
            SetConfigAttr("HitValue");
            SetConfigAttr("DodgeValue");
            SetConfigAttr("Block");
            SetConfigAttrEx("Damage");
            SetConfigAttrEx("DamageReduce");
            SetConfigAttrEx("SummonerFromReduce");
            SetConfigAttrEx("SummonerToDamage");
            SetConfigAttrEx("MageFromReduce");
            SetConfigAttrEx("MageToDamage");
            SetConfigAttrEx("ArcherFromReduce");
            SetConfigAttrEx("ArcherToDamage");
            SetConfigAttrEx("SupplyFromReduce");
            SetConfigAttrEx("SupplyToDamage");
        }

        private void SetConfigAttr(string type)
        {
            Fix64 value = GetConfigAttr(type);
            Groups.SetGroupValue(30, type, value, true);
        }

        /// <summary>
        /// Computes a stat from config, grow config, quality factor and level factor. Negative
        /// level or step arguments mean the unit's current values.
        /// </summary>
        protected Fix64 GetConfigAttr(string type, int level = -1, int lvStep = -1)
        {
            Fix64 mult = ETModel.SingleComponent<UnitHelper>.Instance.GetQualityFactor(RefData.UnitType, UnitId, Quality, type);
            if (IsEnemy)
            {
                var enemyGrow = EnemyGrowConfigCategory.Instance.GetConfig((int)TeamData.BattleType, Level);
                var battleType = TeamData.BattleType;
                // Enemy growth is not applied in these two battle types unless the team is a
                // robot.
                if (battleType == BattleType.CastlePeak || battleType == BattleType.GodRegion)  //神域，巅峰不走属性加成
                {
                    if (!TeamData.IsRobot)   //神域
                        enemyGrow = null;
                }

                if (enemyGrow != null)
                {
                    // Only a positive enemy growth value scales the multiplier.
                    var enemyValue = enemyGrow.GetValue(type);
                    if (enemyValue > Fix64.zero)
                        mult *= enemyValue;
                }
            }
            Fix64 config = RefData.GetValue(type);
            Fix64 grow = GrowConfig.GetValue(type);
            if (level < 0)
                level = Level;
            if (lvStep < 0)
                lvStep = LevelStep;
            Fix64 factor = ETModel.SingleComponent<UnitHelper>.Instance.GetGrowFactor(RefData.UnitType, level, lvStep, type);

            // A zero multiplier is treated as 1.
            if (mult == Fix64.zero)
                mult = Fix64.one;

            return ETModel.SingleComponent<UnitHelper>.Instance.GetConfigAttr(type, config, grow, mult, factor);
        }

        private void SetConfigAttrEx(string type)
        {
            Fix64 value = GetConfigAttrEx(type);
            if (value == Fix64.zero)
                return;
            Groups.SetGroupValue(30, type, value, true);
        }

        /// <summary>
        /// Enemies return the raw enemy growth value for the stat; all other units return zero.
        /// </summary>
        protected Fix64 GetConfigAttrEx(string type)
        {
            if (IsEnemy)
            {
                var enemyGrow = EnemyGrowConfigCategory.Instance.GetConfig((int)TeamData.BattleType, Level);
                var battleType = TeamData.BattleType;
                if (battleType == BattleType.CastlePeak || battleType == BattleType.GodRegion)  //神域，巅峰不走属性加成
                {
                    if (!TeamData.IsRobot)   //神域
                        enemyGrow = null;
                }
                if (enemyGrow != null)
                {
                    return enemyGrow.GetValue(type);
                }
            }
            return Fix64.zero;
        }

        protected void RefreshUnitEquipsAttr()
        {
            OnRefreshUnitEquipsAttr();
        }

        protected virtual void OnRefreshUnitEquipsAttr()
        {

        }

        /// <summary>
        /// Writes into group 111 through BattleData.Groups; non-integer stats are stored as
        /// hundredths, e.g. 15 becomes 0.15.
        /// </summary>
        protected void RefreshEquipAttr(ETModel.HeroEquipEns equip)
        {
            if (equip == null)
                return;
            var equipAttrs = EquipHelper.GetEquipAttrs(equip);
            foreach (var item in equipAttrs)
            {
                bool isInt = ETModel.SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(item.Key);
                BattleData.Groups.Refresh(111, item.Key, isInt ? item.Value : item.Value / 100f);
            }
        }

        /// <summary>
        /// 自定义装备属性刷新
        /// </summary>
        /// <param name="classId">装备ID</param>
        /// <param name="level">装备等级</param>
        /// <param name="star">装备升星</param>
        /// <param name="awake">装备突破</param>
        /// <param name="sLevel">宝石等级</param>
        protected void RefreshCustomizeEquipAttr(int classId, int level = 0, int star = 0, int awake = 0,int sLevel = 0)
        {
            // Same as RefreshEquipAttr, but the stat list comes from the given id, level, star,
            // awake and gem level instead of an equipment object.
            var equipAttrs = EquipHelper.GetEquipAttrs(classId, level, star, awake, sLevel);
            foreach (var item in equipAttrs)
            {
                bool isInt = ETModel.SingleComponent<GlobalAttrHelper>.Instance.GetAttrIsInt(item.Key);
                BattleData.Groups.Refresh(111, item.Key, isInt ? item.Value : item.Value / 100f);
            }
        }

        protected void RefreshEquipBehaveSkill(List<ETModel.HeroEquipEns> equips)
        {
            // For each set the count of worn pieces is compared with both thresholds, so a full
            // set triggers both skills.
            var dict = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(equips);
            foreach (var item in dict)
            {
                EquipGroupSkillConfig config = EquipGroupSkillConfigCategory.Instance.Get(item.Key);
                if (item.Value >= config.Need2)
                {
                    RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill2), true);
                }
                if (item.Value >= config.Need1)
                {
                    RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill1), true);
                }
            }
        }
        
        protected void RefreshEquipBehaveSkill(List<ETModel.DData> equips)
        {
            // Same as the overload above, for equipment given as data.
            var dict = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(equips);
            foreach (var item in dict)
            {
                EquipGroupSkillConfig config = EquipGroupSkillConfigCategory.Instance.Get(item.Key);
                if (item.Value >= config.Need2)
                {
                    RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill2), true);
                }
                if (item.Value >= config.Need1)
                {
                    RefreshBehave(UnitSkillConfigCategory.Instance.GetSkillKey(config.Skill1), true);
                }
            }
        }

        /// <summary>
        /// Refreshes the config model and then the castle or army shape model.
        /// </summary>
        public void RefreshModel()
        {
            RefreshConfigModel();
            RefreshShapeModel();
        }

        /// <summary>
        /// Battle castles take their attack type from the team's shape config, replacing the cached
        /// value; the IsBattleCastle read runs FixedJudgmentValue first, so the override is not
        /// overwritten by the cache fill.
        /// </summary>
        private void RefreshShape()
        {
            if (TeamData == null || !IsBattleCastle)
                return;
            var shape = TeamData.Shape;
            var shapeConfig = ShapesConfigCategory.Instance.Get(shape);
            if(shapeConfig != null)
            {
                m_AtkType = shapeConfig.AtkType;
            }
        }

        /// <summary>
        /// Weapon-type units pick their model by quality, others by level.
        /// </summary>
        public void RefreshConfigModel()
        {
            bool isWeapon = IsArmor || IsArmy || IsTurret;
            DisplayCfg.RefreshConfigModel(isWeapon ? Quality : Level, RefData.Model);
            RefreshShape();
        }

        public virtual void RefreshDress()
        {

        }

        /// <summary>
        /// Castle width values mirror for the right side through scale -1, e.g. a node offset of 2
        /// becomes -2.
        /// </summary>
        protected void RefreshShapeModel()
        {
            if (IsCastle)
            {
                if (IsBattleCastle && !string.IsNullOrEmpty(TeamData.CastleModel))
                {
                    DisplayCfg.RefreshConfigModel(TeamData.CastleModel);
                }
                RefreshShape();
                int scale = IsRight ? -1 : 1;
                DisplayCfg.ArmorWidth = Fix64.zero;
                // Body width is the Zhui node offset plus the unit in slot 304's body width;
                // ArmorWidth keeps that unit's unscaled width, and zero when the slot is empty.
                Fix64 bodyX = ETModel.SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, (int)ETCastle.Zhui).x;
                DisplayCfg.BodyWidth = bodyX * scale;
                var armorUnit = TeamData.GetUnitBySlot(304);
                if (armorUnit != null)
                {
                    var armorBody = armorUnit.RefData.BodyWidth;
                    DisplayCfg.BodyWidth = DisplayCfg.BodyWidth + armorBody * scale;
                    DisplayCfg.ArmorWidth = armorBody;
                }
                Fix64 middleX = ETModel.SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, (int)ETCastle.Zhong).x;
                DisplayCfg.MiddleWidth = middleX * scale;
                // Head width is the Tou node offset plus the unit in slot 302's scaled body width.
                Fix64 headX = ETModel.SingleComponent<CastleHelper>.Instance.GetCastleNodeOffset(CastleModel, (int)ETCastle.Tou).x;
                DisplayCfg.HeadWidth = headX * scale;
                var headUnit = TeamData.GetUnitBySlot(302);
                if (headUnit != null)
                {
                    Fix64 headBody = headUnit.RefData.BodyWidth * scale;
                    DisplayCfg.HeadWidth = DisplayCfg.HeadWidth + headBody;
                }
            }
            else if (IsMainArmy)
            {
                RefreshArmy();
            }
        }

        /// <summary>
        /// Main armies only. Node 1 of the castle model, when present, gives the child unit id as a
        /// numeric string, which int.Parse converts; otherwise the config child is used.
        /// </summary>
        public void RefreshArmy(string castleModel = null)
        {
            if (!IsMainArmy)
            {
                return;
            }

            if (string.IsNullOrEmpty(castleModel))
            {
                castleModel = TeamData.CastleModel;
            }

            var armyId = ETModel.SingleComponent<CastleHelper>.Instance.GetCastleNode(castleModel, 1);

            var instead = !string.IsNullOrEmpty(armyId);
            if (instead)
            {
                ConfigChild = int.Parse(armyId);
            }
            else { 
                ConfigChild = RefData.Child;
            }
            // The child is created once and refreshed again only when its id changes; the old
            // child's first skill is removed so two child skills are not kept.
            if (Child == null)
            {
                Child = Create<CommonUnitData>(this, TeamData);
                Child.Cfg.UnitId = ConfigChild;
                Child.Refresh();
            }
            else if (Child.UnitId != ConfigChild)
            {
                BattleData.Skills?.Remove(Child.RefData.Skills[0]);
                Child.Cfg.UnitId = ConfigChild;
                Child.Refresh();
            }
            // The child's first skill is counted on this unit and becomes MainSkill.
            if (Child.RefData.Skills != null && Child.RefData.Skills.Length > 0)
            {
                int skill = Child.RefData.Skills[0];
                BattleData.UpdateSkills(skill, 1);
                MainSkill = skill;
            }

            // A replaced child supplies the display model; otherwise the config model is used.
            if (instead)
            {
                DisplayCfg.RefreshConfigModel(Child.DisplayCfg.ConfigModel);
            }
            else
            {
                RefreshConfigModel();
            }
        }

        public void SetParent(UnitData unitData)
        {
            ParentData = unitData;
        }

        /// <summary>
        /// Base returns no child; subclasses create one and pass it to OnCreateChild.
        /// </summary>
        public virtual UnitData CreateChild(int index) { return null; }
        protected void OnCreateChild(UnitData child, int index)
        {
            // The parent is set before Refresh so RefreshDynamic marks the child as an army child.
            child.SetParent(this);
            UnitDataCfg cfg = child.Cfg;
            cfg.IID = BattleField.IDGenerater.Get();
            cfg.UnitId = ConfigChild;
            cfg.Level = GetChildLevel(index, Level);
            cfg.Quality = Quality;
            cfg.UnitAi = UnitAi;
            cfg.Advance = Cfg.Advance;
            // Both child camps copy the parent's real camp, not its current camp.
            child.RealCamp = RealCamp;
            child.BattleCamp = RealCamp;
            child.Refresh();
            // Army children take the parent's final attack as their Atn or Int special value.
            if (child.IsChildArmy)
            {
                if (child.AtkType == AtkType.Physical)
                {
                    child.BattleData.SetSpecialAttr("Atn", Attack, false);
                }
                else if (child.AtkType == AtkType.Magic)
                {
                    child.BattleData.SetSpecialAttr("Int", Attack, false);
                }
            }
        }

        /// <summary>
        /// Caps the child count by castle level: MaxNum 5 at castle level 3 gives Num 3 and NextNum
        /// 4, at level 6 both are 5; no castle counts as level 1, and MaxNum 0 leaves the config
        /// count.
        /// </summary>
        public void RefreshChildNum()
        {
            int maxChild = GrowConfig?.MaxNum ?? 0;
            int maxNum = TeamData?.Castle?.Level ?? 1;
            if (maxChild > 0)
            {
                ConfigNum = Math.Min(maxNum, maxChild);
                NextNum = Math.Min(maxNum + 1, maxChild);
            }
        }

        /// <summary>
        /// Only grow attributes are recomputed when the level changes, not a full refresh.
        /// </summary>
        private void SetChildLevel(int level)
        {
            if (Child.Level == level)
            {
                return;
            }
            Child.Level = level;
            Child.RefreshGrowAttr();
        }

        /// <summary>
        /// Up to MaxNum every child is level 1. Above it, levels beyond Num are dealt out round
        /// robin: Num 3 at level 10 gives atLevel 7, step 1, base 2, so child 0 is level 4 and
        /// children 1 and 2 are level 3, summing to 10.
        /// </summary>
        public int GetChildLevel(int index, int level)
        {
            if (level <= GrowConfig.MaxNum)
            {
                return 1;
            }
            else
            {
                int atLevel = level - Num;
                int step = atLevel % Num;
                return atLevel / Num + (step > index ? 1 : 0) + 1;
            }
        }

        public Vector3 GetChildPos(int index)
        {
            return ETModel.SingleComponent<CastleHelper>.Instance.GetChildPos(CastleModel, IsRight, index, RefData.MaxNum);
        }

        #region HolyItem

        protected void RefreshHolyItemAttrAndSkill()
        {
            OnRefreshHolyItemAttrAndSkill();
        }

        protected virtual void OnRefreshHolyItemAttrAndSkill()
        {

        }

        /// <summary>
        /// 圣物属性
        /// </summary>
        /// <param name="level">圣物等级</param>
        protected void RefreshHolyItemAttr(int level)
        {
            // Clears group 112 and then applies each non-empty, non-zero attribute of the holy
            // item level through GlobalAttrHelper, reusing one attribute object that is disposed
            // at the end.
            Groups.Clear(112);
            var attrib = AttribCfg.Create();
            attrib.AttribType = 112;
            attrib.IsEvent = true;
            var result = HolyItemConfigCategory.Instance.GetAllAttrForLevel(UnitId, level);
            if (result.Item1 != null && result.Item1.Length > 0)
            {
                for (int i = 0; i < result.Item1.Length; i++)
                {
                    var attr = result.Item1[i];
                    // The two result arrays are read by the same index, so they must be the same
                    // length.
                    var value = result.Item2[i];
                    if (!string.IsNullOrEmpty(attr) && value != 0)
                    {
                        attrib.SubKey = 0;
                        attrib.KeyStr = attr;
                        attrib.Value = Fix64.New(value);
                        ETModel.SingleComponent<GlobalAttrHelper>.Instance.Invoke(BattleData, attrib);
                    }
                }
            }
            attrib.Dispose();
        }

        /// <summary>
        /// 装配核心馆增益
        /// </summary>
        protected void RefreshHolyItemCoreAttr(int level)
        {
            // Clears group 117 even when the level has no config.
            Groups.Clear(117);
            var targetConfig = HolyItemResonanceLvConfigCategory.Instance.Get(level);
            if (targetConfig == null)
                return;

            var attrib = AttribCfg.Create();
            attrib.AttribType = 117;
            attrib.IsEvent = true;
            var dict = targetConfig.GetAttrs();
            foreach (var item in dict)
            {
                attrib.SubKey = 0;
                attrib.KeyStr = item.Key;
                attrib.Value = item.Value;
                ETModel.SingleComponent<GlobalAttrHelper>.Instance.Invoke(BattleData, attrib);
            }
            attrib.Dispose();
        }

        /// <summary>
        /// 圣物行为树相关
        /// </summary>
        /// <param name="level"></param>
        protected void RefreshHolyItemBehaveSkill(int level)
        {
            // An empty skill key for the level means no behaviour is added.
            string item = HolyItemConfigCategory.Instance.GetSkillForLevel(UnitId, level);
            if (string.IsNullOrEmpty(item))
                return;
            RefreshBehave(item, true);
        }

        #endregion

        #region HolyVault

        protected void RefreshHolyVaultSkill()
        {
            OnRefreshHolyVaultSkill();
        }

        protected virtual void OnRefreshHolyVaultSkill()
        {

        }

        protected void RefreshHolyVaultBehaveSkill(int skill)
        {
            // The skill id is used directly as the behaviour key; zero or less is ignored.
            if (skill <= 0)
                return;
            RefreshBehave(skill.ToString(), true);
        }

        #endregion

        #region Throne

        protected void RefreshThroneAttrAndSkill()
        {
            OnRefreshThroneAttrAndSkill();
        }

        /// <summary>
        /// No throne here; subclasses return one.
        /// </summary>
        public virtual ETModel.ThroneEns GetThrone()
        {
            return null;
        }

        protected virtual void OnRefreshThroneAttrAndSkill()
        {

        }

        /// <summary>
        /// Group 113 is rebuilt from the dictionary, so keys missing from it are dropped.
        /// </summary>
        protected void RefreshThroneAttr(Dictionary<string, Fix64> attrs)
        {
            Groups.Refresh(113, attr =>
            {
                foreach (var item in attrs)
                {
                    attr.SetAttr(item.Key, item.Value);
                }
            });
        }

        protected void RefreshThroneBehaveSkill(int throne, int star)
        {
            // The skill level comes from the star config for the throne's quality and star.
            var config = ThroneConfigCategory.Instance.Get(throne);
            var levelConfig = ThroneStarConfigCategory.Instance.GetConfig(config.Quality, star);
            var key = ETModel.SingleComponent<ThroneHelper>.Instance.GetSkillKey(config.Skill, levelConfig.SkillLv);
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key, true);
        }
        #endregion

        #region Zodiac

        protected void RefreshZodiacAttrAndSkill()
        {
            OnRefreshZodiacAttrAndSkill();
        }

        protected virtual void OnRefreshZodiacAttrAndSkill()
        {

        }

        /// <summary>
        /// The zodiac skill applies only when its condition equals the unit's job or unit type enum
        /// value.
        /// </summary>
        protected void RefreshZodiacBehaveSkill(int starId, int level)
        {
            var config = ZodiacConfigCategory.Instance.Get(starId);
            var attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, level);
            if (string.IsNullOrEmpty(attrConfig.Skill))
                return;
            if (AttrType.GetEnumType(UnitJob) != (int)attrConfig.Cond && AttrType.GetEnumType(RefData.UnitType) != (int)attrConfig.Cond)
                return;
            RefreshBehave(attrConfig.Skill, true);
        }

        #endregion

        /// <summary>
        /// Collection, emblem, drone and hero spirit hooks are all skipped in Explore battles.
        /// </summary>
        protected void RefreshCollectionSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshCollectionSkill();
        }

        protected virtual void OnRefreshCollectionSkill()
        {

        }

        protected void RefreshCollectionSkill(int group, int level)
        {
            var config = CollectionGroupConfigCategory.Instance.GetSkillGroupConfig(group);
            if (config == null)
                return;
            var key = ETModel.SingleComponent<ThroneHelper>.Instance.GetSkillKey(config.Skill, level);
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key, true);
        }

        #region Emble

        protected void RefreshEmbleAttrAndSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshUnitEmblemAttrAndSkill();
        }

        protected virtual void OnRefreshUnitEmblemAttrAndSkill()
        {

        }

        /// <summary>
        /// Each of the three stats is scaled by one plus the emblem's bonus and stored in
        /// hundredths into group 116, e.g. AttrValue1 20 with bonus 0.5 gives 0.3.
        /// </summary>
        protected void RefreshEmblemAttr(ETModel.EmblemEns emblem)
        {
            if (emblem == null)
                return;
            var config = emblem.GetConfig();
            BattleData.Groups.Refresh(116, config.Attr1, (config.AttrValue1 * (1 + emblem.Attr) / Fix64.hundred));
            BattleData.Groups.Refresh(116, config.Attr2, (config.AttrValue2 * (1 + emblem.Attr) / Fix64.hundred));
            BattleData.Groups.Refresh(116, config.Attr3, (config.AttrValue3 * (1 + emblem.Attr) / Fix64.hundred));
            // A positive emblem cooldown is added to SkillCD in hundredths.
            if (emblem.CD > 0)
            {
                BattleData.Groups.Refresh(116, "SkillCD", emblem.CD / Fix64.hundred);
            }
        }

        protected void RefreshEmbleBehaveSkill(int skill, int level)
        {
            var config = EmblemSkillConfigCategory.Instance.Get(skill);
            int skillId = SkillHelper.GetSkillId(config.Skill, level);
            var key = UnitSkillConfigCategory.Instance.GetSkillKey(skillId);
            if (string.IsNullOrEmpty(key))
                return;
            RefreshBehave(key, true);
        }

        #endregion

        #region Dress

        protected void RefreshDressAttr()
        {
            OnRefreshDressAttr();
        }

        protected virtual void OnRefreshDressAttr()
        {

        }

        /// <summary>
        /// A null dictionary leaves group 114 empty after the rebuild.
        /// </summary>
        protected void RefreshDressAttrData(Dictionary<string, Fix64> attrs)
        {
            Groups.Refresh(114, attr =>
            {
                if (attrs == null)
                    return;
                foreach (var item in attrs)
                {
                    attr.SetAttr(item.Key, item.Value);
                }
            });
        }

        #endregion

        #region Awaken

        protected void RefreshAwakenAttr()
        {
            OnRefreshAwakenAttr();
        }

        /// <summary>
        /// Clears group 115 and builds its values from the awaken config: flat Hp, Atk and Defend
        /// plus one shared percent for the three percent keys.
        /// </summary>
        protected void OnRefreshAwakenAttr()
        {
            Groups.Clear(115);
            var config = UnitAwakenHeroConfigCategory.Instance.GetCongfig(UnitId, Awaken);
            var dict = new Dictionary<string, Fix64>();
            if (config != null)
            {
                dict.Add("Hp", config.BassValue[0]);
                dict.Add("Atk", config.BassValue[1]);
                dict.Add("Defend", config.BassValue[2]);
                dict.Add("G_AtkPercent", config.BassPer);
                dict.Add("G_DefPercent", config.BassPer);
                dict.Add("G_HpPercent", config.BassPer);
            }
            var jobConfig = UnitAwakenHeroConfigCategory.Instance.GetJobConfig(UnitId, Awaken);
            // A job bonus on a key already present is added to it rather than replacing it.
            if (jobConfig != null && !string.IsNullOrEmpty(jobConfig.JobAttr))
            {
                if (dict.ContainsKey(jobConfig.JobAttr))
                    dict[jobConfig.JobAttr] += jobConfig.JobValue;
                else
                    dict.Add(jobConfig.JobAttr, jobConfig.JobValue);
            }
            RefreshAwakenAttrData(dict);
        }

        protected void RefreshAwakenAttrData(Dictionary<string, Fix64> attrs)
        {
            Groups.Refresh(115, attr =>
            {
                if (attrs == null)
                    return;
                foreach (var item in attrs)
                {
                    attr.SetAttr(item.Key, item.Value);
                }
            });
        }

        #endregion

        #region Drone

        protected void RefreshDroneSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshDroneSkill();
        }

        protected virtual void OnRefreshDroneSkill()
        { 

        }

        /// <summary>
        /// The star config's skill id is used as the behaviour key.
        /// </summary>
        protected void RefreshDroneSkill(int starId, int level)
        {
            var config = DroneStarConfigCategory.Instance.GetConfig(starId, level);
            RefreshBehave(config.Skill.ToString(), true);
        }

        #endregion

        #region HeroSpirt

        protected void RefreshHeroSpiritSkill()
        {
            if (BattleField.BattleType == BattleType.Explore)
                return;
            OnRefreshHeroSpiritSkill();
        }

        protected virtual void OnRefreshHeroSpiritSkill()
        {

        }

        #endregion

        /// <summary>
        /// Convenience overload that discards the next-level value.
        /// </summary>
        public long GetTotalLong(UnitAttribute attribute)
        {
            long nextValue = 0;
            return GetTotalLong(attribute, ref nextValue);
        }

        /// <summary>
        /// Without a child this returns the unit's own value. With one, a Crit request returns only
        /// the unit's own value; otherwise the child is re-levelled for each of the Num slots and
        /// its values are added.
        /// </summary>
        public long GetTotalLong(UnitAttribute attribute, ref long nextValue)
        {
            int unitCount = 0;
            int nextCount = 0;
            long value = GetLong(attribute);
            if (value != 0)
            {
                unitCount++;
                nextCount++;
            }
            nextValue = GetNextLong(attribute);
            if (Child != null)
            {
                if (attribute == UnitAttribute.Crit)   //暴击不走子节点的数据
                {
                    return value;
                }
                for (int i = 0; i < Num; i++)
                {
                    SetChildLevel(GetChildLevel(i, Level));
                    unitCount++;
                    nextCount++;
                    // Power from children counts only attack, times the Atk power weight.
                    if (attribute == UnitAttribute.Power)
                    {
                        var atk = Child.GetLong(UnitAttribute.Atk);
                        var mult = AttrPowerConfigCategory.Instance.GetAttrPower("Atk");
                        value += (atk * mult).int_value;
                    }
                    else
                    {
                        value += Child.GetLong(attribute);
                    }

                    // For the next-level preview a child whose level would rise adds its growth;
                    // otherwise Num and attribute ids above 5 add its current value.
                    if (Child.Level != GetChildLevel(i, Level + 1))
                    {
                        nextValue += Child.GetNextLong(attribute);
                    }
                    else if (attribute == UnitAttribute.Num || (int)attribute > 5)
                    {
                        nextValue += Child.GetLong(attribute);
                    }
                }
                // Slots unlocked at the next count add their current value to the preview only.
                if (NextNum != Num)
                {
                    for (int i = Num; i < NextNum; i++)
                    {
                        nextCount++;
                        SetChildLevel(GetChildLevel(i, Level));
                        nextValue += Child.GetLong(attribute);
                    }
                }
            }
            // Counts are at least 1, and the self slot counts only when its value is non-zero.
            unitCount = Mathf.Max(unitCount, 1);
            nextCount = Mathf.Max(nextCount, 1);
            // Hp and attack values stay as sums, Num returns the preview as a difference, Power
            // has no preview, and other stats become averages with the preview as the change in
            // average, e.g. values 10 and 20 over two units give 15.
            switch (attribute)
            {
                case UnitAttribute.Power:
                    nextValue = 0;
                    break;
                case UnitAttribute.Num:
                    nextValue -= value;
                    break;
                case UnitAttribute.Hp:
                case UnitAttribute.Atk:
                case UnitAttribute.Atn:
                case UnitAttribute.Int:
                    break;
                default:
                    nextValue = nextValue / nextCount - value / unitCount;
                    value /= unitCount;
                    break;
            }
            return value;
        }

        /// <summary>
        /// No child aggregation here, and the next value is always zero because GetNextDouble
        /// returns zero.
        /// </summary>
        public Fix64 GetTotalFloat(UnitAttribute attribute, ref Fix64 nextValue)
        {
            Fix64 value = GetDouble(attribute);
            nextValue = GetNextDouble(attribute);
            return value;
        }

        public long GetLong(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.Hp:
                    return Hp;
                case UnitAttribute.Atk:
                    return Attack;
                case UnitAttribute.Num:
                    return Num;
                case UnitAttribute.Power:
                    return Power.Power;
                case UnitAttribute.Catapult:
                    return Catapult;
                case UnitAttribute.Atn:
                    // Atn reports zero for magic or typeless units, and Int below zero for
                    // physical or typeless units.
                    if (AtkType == AtkType.Magic || AtkType == AtkType.None)
                        return 0;
                    return GetAttack(AtkType.Physical);
                case UnitAttribute.Int:
                    if (AtkType == AtkType.Physical || AtkType == AtkType.None)
                        return 0;
                    return GetAttack(AtkType.Magic);
                case UnitAttribute.Def:
                    return Def;
                case UnitAttribute.Res:
                    return Res;
            }
            return 0;
        }

        public Fix64 GetDouble(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.AtnReduce:
                    // Both reduce values include the general DamageReduce.
                    return AtnReduce + DamageReduce;
                case UnitAttribute.IntReduce:
                    return IntReduce + DamageReduce;
                case UnitAttribute.Damage:
                    return DamagePercent;
                case UnitAttribute.DamageAppend:
                    return DamageAppend;
                case UnitAttribute.DamageReduce:
                    return DamageReduce;
                case UnitAttribute.Speed:
                    return Speed;
                case UnitAttribute.AtkSpeed:
                    return AtkSpeed;
                case UnitAttribute.AtkArea:
                    return AtkArea;
                case UnitAttribute.AtkCount:
                    return Fix64.New(AtkCount);
                case UnitAttribute.SputArea:
                    return SputArea;
                case UnitAttribute.SputDamage:
                    return SputDamage;
                case UnitAttribute.CritDamage:
                    return CritDamage;
                // Main-passive main skills use the fixed-zero ability instead of the SkillCD
                // attribute; either result is clamped to 0 through 0.45.
                case UnitAttribute.SkillCD:
                    Fix64 cd = Fix64.zero;
                    UnitSkillConfig skillConfig = UnitSkillConfigCategory.Instance.GetSkill(MainSkill);
                    if (skillConfig != null && skillConfig.SkillReleaseType == SkillReleaseType.MainPassive)
                    {
                        cd = Ability.GetAbilityValue(ETModel.AbilityTag.SkillFixedCDZero);
                    }
                    else
                    {
                        cd = UnitAttr.Get("SkillCD");
                    }
                    if (cd < 0)
                        cd = Fix64.zero;
                    else if (cd.flt_value > 0.45f)
                        cd = Fix64.New(0.45f);
                    return cd;
                case UnitAttribute.Resilient:
                    return Resilient;
                case UnitAttribute.Crit:
                    return Crit;
                case UnitAttribute.CritResist:
                    return (CritResist);
                case UnitAttribute.LifeTime:
                    return LifeTime;
                case UnitAttribute.ToLandDamage:
                    return GetSiteDamage((int)SubUnitSite.Land);
                case UnitAttribute.ToAirDamage:
                    return GetSiteDamage((int)SubUnitSite.Air);
                case UnitAttribute.BossDamage:
                    return BossDamage;
                case UnitAttribute.DodgeValue:
                    return DodgeValue;
                case UnitAttribute.HitValue:
                    return HitValue;
                case UnitAttribute.DefThrough:
                    return GetDefendThrough(AtkType.Physical);
                case UnitAttribute.ResThrough:
                    return GetDefendThrough(AtkType.Magic);
                case UnitAttribute.CureTarget:
                    return CureTarget;
                case UnitAttribute.ShieldPercent:
                    return ShieldPercent;
                case UnitAttribute.SummonStrengthen:
                    return SummonStrengthen;
                case UnitAttribute.Block:
                    return Block;
                case UnitAttribute.BreakBlock:
                    return BreakBlock;
                case UnitAttribute.BossDamageDec:
                    return BossDamageDec;
                case UnitAttribute.ToLandDamageReduce:
                    return ToLandDamageReduce;
                case UnitAttribute.ToAirDamageReduce:
                    return ToAirDamageReduce;

                case UnitAttribute.Cure:
                    return UnitAttr.Get("Cure");
                case UnitAttribute.BlockReduce:
                    // The config base block reduce is stored as a percentage and converted to a
                    // fraction here.
                    return UnitAttr.Get("BlockReduce") + CommonConfig.BlockReduce / Fix64.hundred;
                case UnitAttribute.PlayerDamage:
                    return UnitAttr.Get("PlayerDamage");
                case UnitAttribute.PlayerDamageDec:
                    return UnitAttr.Get("PlayerDamageDec");
                case UnitAttribute.ToAbnormalDamage:
                    return UnitAttr.Get("ToAbnormalDamage");
                case UnitAttribute.AbnormalDamageReduce:
                    return UnitAttr.Get("AbnormalDamageReduce");
                case UnitAttribute.FinalDamageEx:
                    return UnitAttr.Get("FinalDamageEx");

                case UnitAttribute.FinalDamageReduceEx:
                    return UnitAttr.Get("FinalDamageReduceEx");

                case UnitAttribute.SummonerToDamage:
                    return UnitAttr.Get("SummonerToDamage");

                case UnitAttribute.MageToDamage:
                    return UnitAttr.Get("MageToDamage");

                case UnitAttribute.ArcherToDamage:
                    return UnitAttr.Get("ArcherToDamage");

                case UnitAttribute.SupplyToDamage:
                    return UnitAttr.Get("SupplyToDamage");

                case UnitAttribute.SummonerFromReduce:
                    return UnitAttr.Get("SummonerFromReduce");

                case UnitAttribute.MageFromReduce:
                    return UnitAttr.Get("MageFromReduce");
                case UnitAttribute.ArcherFromReduce:
                    return UnitAttr.Get("ArcherFromReduce");
                case UnitAttribute.SupplyFromReduce:
                    return UnitAttr.Get("SupplyFromReduce");
            }
            return Fix64.zero;
        }

        /// <summary>
        /// Returns growth for one level step; castles report no Hp growth and Crit none at all.
        /// </summary>
        private long GetNextLong(UnitAttribute attribute)
        {
            switch (attribute)
            {
                case UnitAttribute.Hp:
                    if (IsCastle)
                        return 0;
                    return GetAttrGrow("Hp").int_value;
                case UnitAttribute.Atk:
                    return GetAttrGrow("Atn").int_value;
                case UnitAttribute.Num:
                    return NextNum;
                case UnitAttribute.Crit:
                    return 0;
                case UnitAttribute.Power:
                    return Power.Power;
                case UnitAttribute.Atn:
                    return GetAttrGrow("Atn").int_value;
                case UnitAttribute.Int:
                    return GetAttrGrow("Int").int_value;
                case UnitAttribute.Def:
                    return GetAttrGrow("Def").int_value;
                case UnitAttribute.Res:
                    return GetAttrGrow("Res").int_value;
            }

            return 0;
        }

        private Fix64 GetNextDouble(UnitAttribute attribute)
        {
            return Fix64.zero;
        }

        /// <summary>
        /// Guards and chargers step to the next grow factor entry, e.g. step 2 to step 3 or the
        /// next level; other units compare Level+1 with Level at the same step.
        /// </summary>
        private Fix64 GetAttrGrow(string type)
        {
            if (IsGuard || IsCharger)
            {
                var nextConfig = UnitGrowFactorConfigCategory.Instance.GetNextConfig(Level, LevelStep);
                return GetConfigAttr(type, nextConfig.Level, nextConfig.LevelStep) - GetConfigAttr(type, Level, LevelStep);
            }

            return GetConfigAttr(type, Level + 1) - GetConfigAttr(type, Level);
        }

        /// <summary>
        /// Unlisted types return one; CritDamage subtracts the base 2 so only the bonus is shown.
        /// </summary>
        public Fix64 GetAttrValue(string type)
        {
            Fix64 value = Fix64.one;
            switch (type)
            {
                case "Hp":
                    value = Hp;
                    break;
                case "Def":
                    value = Def;
                    break;
                case "Res":
                    value = Res;
                    break;
                case "Crit":
                    value = Crit;
                    break;
                case "CritDamage":
                    value = CritDamage - Fix64.one - 1;
                    break;
                case "AtkSpeed":
                    value = AtkSpeed;
                    break;
                case "HitValue":
                    value = HitValue;
                    break;
                case "DodgeValue":
                    value = DodgeValue;
                    break;
            }

            return value;
        }
        /// <summary>
        /// Maps the four types to summon Ex keys; any other type returns one without a lookup.
        /// </summary>
        public Fix64 GetSummonExAttrValue(string type)
        {
            Fix64 value = Fix64.one;
            string key = string.Empty;
            switch (type)
            {
                case "Damage":
                    key = "SummonDamageEx";
                    break;
                case "Hp":
                    key = "SummonHpPercentEx";
                    break;
                case "Def":
                    key = "SummonDefPercentEx";
                    break;
                case "Res":
                    key = "SummonResPercentEx";
                    break;
            }
            if(!string.IsNullOrEmpty(key))
                value = UnitAttr.Get(key);
            return value;
        }

        /// <summary>
        /// With isReset the display and shield data are replaced too; battle data is always
        /// replaced and bound to Groups so group writes reach it.
        /// </summary>
        protected void RefreshAncillaryData(bool isReset)
        {
            if (isReset)
            {
                DisplayCfg?.Dispose();
                DisplayCfg = UnitDisplayData.Create();
                Shield?.Dispose();
                Shield = UnitShieldData.Create(this);
            }
            BattleData?.Dispose();
            BattleData = BattleData.Create(this, true);
            BattleData.BindAttribGroup(Groups);
        }

        #region 数据初始化
        /// <summary>
        /// The parent is set before Awake so Awake and Refresh can reach it. With data the unit is
        /// awakened and loaded; with only a team it is awakened but UnitAttr stays null until a
        /// Refresh; with neither the error is logged and an unawakened unit is returned.
        /// </summary>
        public static K Create<K>(ETModel.Component parent, TeamData team = null, ETModel.DData data = null) where K : UnitData, new()
        {
            K unitData = new K();

            if (parent != null)
                unitData.Parent = parent;

            if (data != null)
            {
                unitData.Awake(team, data);
            }
            else if (team != null)
            {
                unitData.Awake(team);
            }
            else
            {
                ETModel.Log.Error($"创建了错误的单位数据类型 {typeof(K)}");
            }
            return unitData;
        }
        #endregion
    }
}
