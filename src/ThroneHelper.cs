/*
 * Resolves a skill's behaviour tree key by combining skill and level into one skill id; a
 * non-positive skill or level returns null without a lookup.
 */
using ETModel;

namespace ETHotfix
{
    public class ThroneHelper : SingleComponent<ThroneHelper>
    {
        /// <summary>
        /// 某等级技能的行为树键
        /// </summary>
        public string GetSkillKey(int skill, int level)
        {
            if (skill <= 0 || level <= 0)
            {
                return null;
            }
            return UnitSkillConfigCategory.Instance.GetSkillKey(SkillHelper.GetSkillId(skill, level));
        }
    }
}
