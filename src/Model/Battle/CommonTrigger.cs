/*
 * Decides whether a skill may fire. BaseCheck gates on the unit being usable, the cooldown,
 * automatic casting while another skill is running, and the Disable flag in the release data.
 * BaseTrigger also requires the deployer to find targets, unless the skill's selector is None.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 常规触发：单位可行动、技能冷却完成、未被禁用；有目标（或不需要目标）时触发
    /// </summary>
    public class CommonTrigger : ATrigger
    {
        public override bool BaseCheck(SkillData skillData, bool isAuto)
        {
            if (!skillData.UnitAvailable || !skillData.IsCoolDown)
            {
                return false;
            }
            if (isAuto && skillData.SkillComponent.InSkill)
            {
                return false;
            }
            // Missing release data counts as disabled: the null-coalesce yields true, which is
            // negated to false.
            return !(skillData.GetReleaseData(false)?.QueryBoolean("Disable") ?? true);
        }

        public override bool BaseTrigger(SkillData skillData, bool isAuto)
        {
            if (!this.BaseCheck(skillData, isAuto))
            {
                return false;
            }
            if (skillData.Config.SelectorType == SelectorType.None)
            {
                return true;
            }
            // The target list is only probed: null means no targets, and otherwise it is disposed
            // at once.
            LongArray targets = skillData.Deployer.GetSelectTargets(skillData.ReleaseID);
            if (targets == null)
            {
                return false;
            }
            targets.Dispose();
            return true;
        }

        public override bool Trigger(SkillData skillData, bool isAuto)
        {
            return this.BaseTrigger(skillData, isAuto);
        }
    }
}
