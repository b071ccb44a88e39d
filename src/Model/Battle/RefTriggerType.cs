/*
 * Moments at which a referenced skill fires; SkillComponent matches each skill's configured type
 * against the one raised, and None never fires.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能被引用触发的时机
    /// </summary>
    public enum RefTriggerType
    {
        None = 0,
        SkillTarget = 1,
        Target = 2,
        TargetNoLock = 3,
        BeforeAtkReady = 4,
        StartMainSkill = 5,
        AtkAndSkill = 6,
        Init = 7,
        Start = 8,
        After = 9,
        LastAfter = 10,
        SummonSkill = 11,
        ShieldChange = 12,
    }
}
