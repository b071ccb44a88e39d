/*
 * A single abstract method that turns a skill and a release id into the ids of the target units.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能目标选择器：没有目标时返回 null
    /// </summary>
    public abstract class ASelector
    {
        public abstract LongArray SelectTargets(SkillData skillData, long releaseID);
    }
}
