/*
 * Base for skill triggers. Init stores the SkillData for subclasses and Dispose drops it, while
 * the three abstract checks still receive the skill data as an argument.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能触发器：技能能否施放（基础检查、含目标的触发检查）
    /// </summary>
    public abstract class ATrigger
    {
        protected SkillData m_SkillData;

        /// <summary>
        /// 即时触发器不持有状态，不需要释放
        /// </summary>
        public virtual bool IsInstant => false;

        public virtual void Init(SkillData skillData)
        {
            this.m_SkillData = skillData;
        }

        public virtual void Dispose(SkillData skillData)
        {
            this.m_SkillData = null;
        }

        public abstract bool BaseCheck(SkillData skillData, bool isAuto);

        public abstract bool BaseTrigger(SkillData skillData, bool isAuto);

        public abstract bool Trigger(SkillData skillData, bool isAuto);
    }
}
