/*
 * Target requirement kinds with fixed explicit numbers; None is zero, the enum's default value.
 */
namespace ETHotfix
{
    /// <summary>
    /// 目标需求：拥有技能、单位 id、所在队伍存活数低于、优先有某 Buff、血量百分比低于
    /// </summary>
    public enum SkillRequire
    {
        None = 0,
        SkillID = 1,
        CustomID = 2,
        TeamUnitCountBelow_Abs = 3,
        ContainBuffFirst = 4,
        HpBelow = 5,
    }
}
