/*
 * Runtime state of one skill of a unit. Awake links it to its SkillComponent, unit and
 * battlefield, and takes a battle-wide id for the skill's standing release record. It then sets up
 * a cooldown when the unit's adjusted CD is positive, and finally creates and initializes the
 * SkillDeployer. RefreshSkillAnim restarts the cooldown when a cast begins. AfterRelease ends a
 * cast: it clears IsRelease, lowers the in-skill count when the release was flagged InSkill, and
 * releases the record's reference. A skill without cooldown info always reports itself as cooled
 * down.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位的一个技能：配置、冷却、释放状态、召唤记录与施放器（SkillDeployer）
    /// </summary>
    public class SkillData : BattleComponent
    {
        public UnitSkillConfig Config { get; private set; }

        public SubUnit Unit { get; private set; }

        public SkillComponent SkillComponent { get; private set; }

        public SkillDeployer Deployer { get; private set; }

        public int SkillID => this.Config.Id;

        /// <summary>
        /// 技能自身的常驻释放记录（初始化标记、释放中的 id 等）
        /// </summary>
        public long ReleaseID { get; private set; }

        public long UnitIID => this.Unit.Id;

        public BattleType BattleType => this.BattleField?.BattleType ?? BattleType.None;

        /// <summary>
        /// Free-form config values; WaveOffset, MagicPos, IsRelative and IsDieTrigger are read from
        /// here.
        /// </summary>
        public DData Other => this.Config.Other;

        /// <summary>
        /// Cleared by AfterRelease; SkillComponent.Update skips the skill while it is set.
        /// </summary>
        public bool IsRelease;
        public bool IsNormal;
        public bool IsMainRefSkill;
        /// <summary>
        /// Raised by RetainCounter and exposed as SkillCount.
        /// </summary>
        public int NormalCount;
        /// <summary>
        /// Extra damage fraction on top of 1: 0.2 turns a config DamagePercent of 150 into 150 *
        /// 1.2 = 180.
        /// </summary>
        public Fix64 ExtDamagePercent;
        public Action OnReleaseAction;
        /// <summary>
        /// Summoned unit ids; RefreshSummon rebuilds the array and OnDisposed disposes it.
        /// </summary>
        public LongArray SummonUnit;
        public LongArray InSummonUnit;

        private CoolDownInfo m_CoolDown;

        /// <summary>
        /// Compares only with the unit data's main skill id, so it does not depend on
        /// SkillComponent.MainSkill being set.
        /// </summary>
        public bool IsMainSkill => this.SkillID == this.Unit.UnitData.MainSkill;

        public bool IsNormalAttack => this.Config.SkillReleaseType == SkillReleaseType.Normal;

        /// <summary>
        /// At least 1, even when the configured wave count is zero or negative.
        /// </summary>
        public int Wave => Math.Max(1, this.Config.SkillWave);

        /// <summary>
        /// x is Forward times WaveOffset, with y and z at zero; for example Forward -1 and
        /// WaveOffset 2 give (-2, 0, 0).
        /// </summary>
        public Fix3 WaveOffset => new Fix3(this.Unit.Forward * this.Other.QueryFix64("WaveOffset"), Fix64.zero, Fix64.zero);

        /// <summary>
        /// False when the unit is gone, disposed or dead; CommonTrigger refuses to fire then.
        /// </summary>
        public bool UnitAvailable => this.Unit != null && !this.Unit.IsDisposed && !this.Unit.IsDie;

        public Fix64 BaseSkillCD => this.Config.CD;

        public Fix64 LastTime => this.Config.LastTime;

        public Fix64 DamagePercent => this.Config.DamagePercent * (Fix64.one + this.ExtDamagePercent);

        public Fix3 Position => this.Unit.Position;

        public Fix64 Forward => this.Unit.Forward;

        public Fix64 OtherValue => this.Config.OtherValue;

        public int SkillCount => this.NormalCount;

        public int SummonNum => this.Config.SummonNum;

        public int SummonId => this.Config.SummonId;

        public bool IsRelative => this.Other.QueryBoolean("IsRelative");

        public Fix3 MagicPos => new Fix3(this.Unit.Forward * this.Other.QueryFix64("MagicPos"), Fix64.zero, Fix64.zero);

        /// <summary>
        /// 冷却时长（秒）
        /// </summary>
        public Fix64 CoolTime => this.m_CoolDown == null ? Fix64.zero : (Fix64)this.m_CoolDown.Interval;

        /// <summary>
        /// 本次冷却已过去的时间（秒）
        /// </summary>
        public Fix64 PassTime => this.m_CoolDown == null ? Fix64.zero : (Fix64)(this.m_CoolDown.Interval - this.m_CoolDown.RemainTime);

        /// <summary>
        /// No cooldown info means always ready; otherwise the skill is ready once the info reports
        /// done.
        /// </summary>
        public bool IsCoolDown => this.m_CoolDown == null || this.m_CoolDown.IsDone;

        public void Awake(SkillComponent skillComponent, UnitSkillConfig config)
        {
            this.SkillComponent = skillComponent;
            this.Unit = skillComponent.Unit;
            this.Config = config;
            this.SetBattle(this.Unit.BattleField);
            // The standing release record takes an id from the battle's shared generator, the same
            // sequence that other ids in the battle draw from.
            this.ReleaseID = this.BattleField.IDGenerater.Get();
            this.BattleField.SkillRelease.Create(this.ReleaseID);
            // The unit data adjusts the configured CD; a result of zero or less leaves the skill
            // without cooldown info.
            Fix64 cd = this.Unit.UnitData.GetSkillCD(config, config.CD);
            if (cd > Fix64.zero)
            {
                BattleCoolDownComponent coolDown = this.BattleField.GetComponent<BattleCoolDownComponent>();
                // An existing entry for this unit and skill id is reused instead of adding a
                // second one.
                this.m_CoolDown = coolDown.GetCoolDownInfo(this.Unit.Id, config.Id.ToString()) ?? coolDown.AddCoolDownInfo(this.Unit.Id, config.Id.ToString(), cd.flt_value);
                if (this.IsNormalAttack)
                {
                    // Normal attacks are advanced by a full interval, the same way ClearAtkTime
                    // makes the normal attack ready at once.
                    this.m_CoolDown.OffSet(this.m_CoolDown.Interval);
                }
            }
            this.Deployer = SkillDeployer.Create(this);
            this.Deployer.Init();
        }

        /// <summary>
        /// Hides the base generic method, so typed adds also go through the overload below.
        /// </summary>
        public new T AddComponent<T>() where T : Component, new()
        {
            return (T)this.AddComponent(typeof(T));
        }

        /// <summary>
        /// 技能的组件（施放器）属于同一场战斗，加上后执行其 Awake
        /// </summary>
        public new Component AddComponent(Type type)
        {
            // A deployer added here gets this skill's battlefield before its Awake runs; other
            // components are returned as the base created them.
            Component component = base.AddComponent(type);
            if (component is SkillDeployer deployer)
            {
                deployer.SetBattle(this.BattleField);
                deployer.Awake();
            }
            return component;
        }

        /// <summary>
        /// 重新计算冷却：已过去 passTime 秒
        /// </summary>
        public void ResetTime(Fix64 passTime)
        {
            // Skills without cooldown ignore the call.
            if (this.m_CoolDown == null)
            {
                return;
            }
            this.m_CoolDown.Reset();
            // Restarts the cooldown, then advances it by passTime; passing the full CoolTime, as
            // ClearAtkTime does, makes the skill ready at once.
            this.m_CoolDown.OffSet(passTime.flt_value);
        }

        public Fix64 GetDamage(Fix64 percent)
        {
            // Example: percent 100 with ExtDamagePercent 0.5 gives 100 * 1.5 = 150.
            return percent * (Fix64.one + this.ExtDamagePercent);
        }

        public bool IsDamageSkill => this.Config.IsDamageSkill;

        public bool IsCureSkill => this.Config.IsCureSkill;

        /// <summary>
        /// 释放者阵亡后仍生效
        /// </summary>
        public bool IsDieTrigger => this.Other.QueryBoolean("IsDieTrigger");

        /// <summary>
        /// 范围：未指定时为技能施放距离，再没有时为单位攻击距离
        /// </summary>
        public Fix64 GetArea(Fix64 area)
        {
            // Example: area 0 with config Range 3 gives 3; area 0 with Range 0 gives the unit's
            // AtkArea; any positive area is used as given.
            return area > Fix64.zero ? area : this.Config.Range > Fix64.zero ? this.Config.Range : this.Unit.UnitData.AtkArea;
        }

        public DData GetReleaseData(bool create = false)
        {
            // Reads the skill's standing record, which Awake created with ReleaseID.
            return this.BattleField.SkillRelease.Get(this.ReleaseID);
        }

        /// <summary>
        /// 每生成一份释放数据计一次
        /// </summary>
        public void RetainCounter()
        {
            ++this.NormalCount;
        }

        /// <summary>
        /// 开始一次施放：进入冷却
        /// </summary>
        public void RefreshSkillAnim()
        {
            // Skills without cooldown info are unaffected.
            this.m_CoolDown?.Reset();
        }

        /// <summary>
        /// 施放全部结束：解除施放中状态，释放记录减引用
        /// </summary>
        public void AfterRelease(long releaseId)
        {
            this.IsRelease = false;
            // The in-skill count is lowered only when that release's data carries InSkill; missing
            // data counts as false.
            if (this.BattleField.SkillRelease.Get(releaseId)?.QueryBoolean("InSkill") ?? false)
            {
                this.SkillComponent.SetInSkill(false);
            }
            // Comes last, so the record is still readable for the InSkill check above.
            this.BattleField.SkillRelease.RefRelease(releaseId);
        }

        /// <summary>
        /// 清除普攻的攻击计时，使其可以立刻攻击
        /// </summary>
        public void ClearAtkTime(long releaseId)
        {
            // Acts on the unit's normal attack, not on this skill, and passes its full cooldown as
            // elapsed time.
            this.SkillComponent.NormalSkill?.ResetTime(this.SkillComponent.NormalSkill.CoolTime);
        }

        public Fix64 GetOtherValue(string key)
        {
            return this.Other.QueryFix64(key);
        }

        /// <summary>
        /// 统计分类：0 普攻，1 技能
        /// </summary>
        public int GetSkillKind()
        {
            return this.IsNormalAttack ? 0 : 1;
        }

        /// <summary>
        /// 召唤记录去掉已阵亡的召唤物
        /// </summary>
        public void RefreshSummon()
        {
            if (this.SummonUnit == null)
            {
                return;
            }
            // Builds a new array of ids that still resolve to units, then disposes the old array
            // and keeps the new one.
            LongArray alive = LongArray.Create(this.SummonUnit.Length);
            for (int i = 0; i < this.SummonUnit.Length; i++)
            {
                // Uses GetUnit without the true flag that FightComponent passes; an id is kept
                // only when a unit is returned.
                if (this.BattleField.GetUnit(this.SummonUnit[i]) != null)
                {
                    alive.Add(this.SummonUnit[i]);
                }
            }
            this.SummonUnit.Dispose();
            this.SummonUnit = alive;
        }

        protected override void OnDisposed()
        {
            // Both summon arrays are disposed here; clearing Unit makes UnitAvailable report false
            // afterwards.
            this.SummonUnit?.Dispose();
            this.SummonUnit = null;
            this.InSummonUnit?.Dispose();
            this.InSummonUnit = null;
            this.Unit = null;
            base.OnDisposed();
        }
    }
}
