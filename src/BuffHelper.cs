/*
 * Adds and removes buffs on battle units. AddBuff by config id either stacks an existing buff that
 * has the same unique id, or builds a temporary template and passes it to the template overload.
 * That overload creates the real buff, copies the template's fields, scales shield values and
 * attaches the buff. ReleaseBuff walks the living units and asks each one's buff component to drop
 * buffs by trigger, caster and skill.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Buff 辅助：护盾模板、加 Buff（按模板复制一份）、按时机移除某单位释放的 Buff
    /// </summary>
    public class BuffHelper : SingleComponent<BuffHelper>
    {
        private static readonly BuffConfig s_ShieldConfig = new BuffConfig { BuffType = BuffType.Shield, EffectType = EffectType.Shield };

        private BuffData m_Shield;

        /// <summary>
        /// 普通护盾模板：设好 Id、Value（、LastTime）后交给 AddBuff
        /// </summary>
        public BuffData Shield
        {
            get
            {
                // The cached template is recreated once it has been disposed, so the getter does
                // not hand out a disposed object.
                if (this.m_Shield == null || this.m_Shield.IsDisposed)
                {
                    this.m_Shield = BuffData.Create(s_ShieldConfig, null);
                }
                return this.m_Shield;
            }
        }

        /// <summary>
        /// 按模板给目标加一个 Buff；护盾值按来源的护盾加成放大（DamagePercent 为负时按原值）
        /// </summary>
        public void AddBuff(BuffData template, SubUnit target, SubUnit source, bool scale = true)
        {
            if (target == null || target.IsDie)
            {
                return;
            }
            BuffData buff = BuffData.Create(template.Config, source);
            // A template id of 0 means a fresh id is drawn from the battle field's generator.
            buff.Id = template.Id != 0 ? template.Id : target.BattleField.IDGenerater.Get();
            buff.SkillId = template.SkillId;
            buff.Value = template.Value;
            buff.LastTime = template.LastTime;
            buff.DamagePercent = template.DamagePercent;
            buff.MaxCount = template.MaxCount;
            buff.FromSkillRelease = template.FromSkillRelease;
            buff.Prob = template.Prob;
            buff.Area = template.Area;
            buff.Other = template.Other;
            // Scaling applies only to shield-type buffs whose DamagePercent is not negative and
            // whose source has unit data. Example: a value of 100 with ShieldPercent 0.2 becomes
            // 100 × 1.2 = 120. Passing scale false keeps the template value.
            if (scale && buff.DamagePercent >= Fix64.zero && source?.UnitData != null && BuffComponent.IsShield(buff.Config.BuffType))
            {
                buff.Value = buff.Value * (Fix64.one + source.UnitData.ShieldPercent);
            }
            target.BuffComponent.Add(buff);
        }

        /// <summary>
        /// 给目标加配置的 Buff（唯一 id 为 id）；已有该 Buff 时叠一层（不超过叠加上限）
        /// </summary>
        public void AddBuff(int buffId, SubUnit target, SubUnit source, long id)
        {
            // A missing target or buff component gives null here, and the call moves on to
            // creation. The template overload then returns early for a null target.
            BuffData exist = target?.BuffComponent?.GetBuff(id);
            if (exist != null)
            {
                // The buff stacks only while its reference count is below MaxCount. At the cap,
                // the call does nothing.
                if (exist.RefCounter.RefCount < exist.MaxCount)
                {
                    target.BuffComponent.AddStack(exist);
                }
                return;
            }
            BuffConfig config = BuffConfigCategory.Instance.Get(buffId);
            if (config == null)
            {
                return;
            }
            BuffData template = BuffData.Create(config, source);
            template.Id = id;
            this.AddBuff(template, target, source);
            // The template only carries values; the buff on the target is created separately from
            // it, so the template is disposed here.
            template.Dispose();
        }

        /// <summary>
        /// 移除各单位身上由 unitId 释放、在该时机结束的 Buff（skillId 为 0 时不限技能，targetId 为 0 时不限单位）
        /// </summary>
        public void ReleaseBuff(BaseBattleField battleField, long unitId, int skillId, MethodTriggerType type, long targetId = 0)
        {
            if (battleField == null)
            {
                return;
            }
            // The living-unit list is copied first, so the loop is not disturbed if releasing
            // buffs changes that list.
            foreach (SubUnit unit in battleField.BattleUnit.Alives.ToArray())
            {
                if (targetId == 0 || unit.Id == targetId)
                {
                    unit.BuffComponent?.ReleaseBuff(type, unitId, skillId);
                }
            }
        }
    }
}
