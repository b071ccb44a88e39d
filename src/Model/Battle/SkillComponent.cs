/*
 * Owns a unit's SkillData list and decides when each skill fires. Init builds a SkillData for each
 * configured skill with a positive level, and records the main skill and the first normal-release
 * skill. Update casts automatically. Trigger casts every skill whose RefTriggerType matches an
 * event. InSkill is a counter raised and lowered through SetInSkill, so each raise needs its own
 * lowering; while it is above zero, automatic casting stops.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位的技能：主动技能冷却好且有目标时施放；被引用的技能在触发时机施放
    /// </summary>
    public class SkillComponent : Component
    {
        private readonly List<SkillData> m_Skills = new List<SkillData>();

        /// <summary>
        /// Nesting count behind InSkill; it never drops below zero.
        /// </summary>
        private int m_InSkill;

        public SubUnit Unit => this.Parent as SubUnit;

        public IReadOnlyList<SkillData> Skills => this.m_Skills;

        public SkillData MainSkill { get; private set; }

        public SkillData NormalSkill { get; private set; }

        public bool ExistMain => this.MainSkill != null;

        public bool InSkill => this.m_InSkill > 0;

        public bool ExistActive => this.MainSkill != null;

        public void Init()
        {
            SubUnit unit = this.Unit;
            foreach (KeyValuePair<int, int> pair in unit.BattleData.Skills)
            {
                UnitSkillConfig config = UnitSkillConfigCategory.Instance.GetSkill(pair.Key);
                // Skipped: unknown ids, levels of zero or less, and normal skills with neither
                // impact effects nor a behaviour id, since && binds tighter than ||.
                if (config == null || pair.Value <= 0 || config.SkillType == SkillType.Normal && config.ImpactEffects.Length == 0 && string.IsNullOrEmpty(config.BehaviorId))
                {
                    continue;
                }
                SkillData skill = new SkillData { Parent = this };
                skill.Awake(this, config);
                this.m_Skills.Add(skill);
                // Becomes MainSkill only when the unit data says a main skill exists; otherwise
                // MainSkill stays null.
                if (config.Id == unit.UnitData.MainSkill && unit.UnitData.ExistMainSkill)
                {
                    this.MainSkill = skill;
                }
                // The first normal-release skill in enumeration order becomes NormalSkill; later
                // ones stay in the list only.
                if (config.SkillReleaseType == SkillReleaseType.Normal && this.NormalSkill == null)
                {
                    this.NormalSkill = skill;
                }
            }
        }

        public SkillData GetSkillData(int skillId)
        {
            return this.m_Skills.Find(s => s.SkillID == skillId);
        }

        public void SetInSkill(bool inSkill)
        {
            // Example: two true calls give 2; three false calls then give 1, 0, 0.
            this.m_InSkill = inSkill ? this.m_InSkill + 1 : System.Math.Max(0, this.m_InSkill - 1);
        }

        /// <summary>
        /// 自动施放：依次检查非引用技能（普攻最后），第一个可施放的施放
        /// </summary>
        public bool Update()
        {
            // Nothing is cast while a skill is in progress or while the unit's CantRelease count
            // is positive.
            if (this.InSkill || this.Unit.BattleData.CantRelease > 0)
            {
                return false;
            }
            // Pass 0 tries skills that are not normal attacks and pass 1 the normal attacks, so
            // any ready skill wins over a normal attack; the first match casts and ends the
            // update.
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (SkillData skill in this.m_Skills)
                {
                    // Skills already releasing are skipped, as are those whose deployer trigger
                    // check fails for an automatic cast.
                    if (skill.IsNormalAttack != (pass == 1) || skill.IsRelease || !skill.Deployer.IsTrigger(true))
                    {
                        continue;
                    }
                    Release(skill, null);
                    return true;
                }
            }
            return false;
        }

        private static void Release(SkillData skill, SubUnit target)
        {
            if (target != null)
            {
                skill.Deployer.LockTarget(target);
            }
            // Without a target the cast aims at the unit's own position; with one, the target was
            // locked above and its position is used.
            skill.Deployer.ReleaseSkill(target?.Position ?? skill.Unit.Position, target == null, skill.IsNormalAttack, 0);
        }

        public bool ExistTriggerSkill(RefTriggerType type, long releaseId)
        {
            return this.m_Skills.Exists(s => s.Config.RefTriggerType == type);
        }

        public void OnTriggerSkill(RefTriggerType type, long releaseId, SubUnit target)
        {
            this.Trigger(type, target, null);
        }

        public void OnTriggerSkill(RefTriggerType type, SubUnit target, DData data)
        {
            this.Trigger(type, target, data);
        }

        /// <summary>
        /// 引用这个时机的技能可触发时施放（锁定触发它的目标）
        /// </summary>
        private void Trigger(RefTriggerType type, SubUnit target, DData data)
        {
            // Nothing fires for None, when the component has no unit, or when the unit is dead.
            if (type == RefTriggerType.None || this.Unit == null || this.Unit.IsDie)
            {
                return;
            }
            // Iterates a copy, so changes to the list during a cast do not break the loop; every
            // matching skill that passes its check is cast, not just the first.
            foreach (SkillData skill in this.m_Skills.ToArray())
            {
                if (skill.Config.RefTriggerType != type || !skill.Deployer.IsRefTrigger(true))
                {
                    continue;
                }
                if (data != null)
                {
                    // Event data is deep-copied into the skill's standing release data before the
                    // cast.
                    skill.GetReleaseData(false).CopyDeeply(data, false);
                }
                Release(skill, target);
            }
        }

        public override void Dispose()
        {
            foreach (SkillData skill in this.m_Skills)
            {
                skill.Dispose();
            }
            this.m_Skills.Clear();
            base.Dispose();
        }
    }
}
