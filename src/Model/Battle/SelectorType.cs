/*
 * Target selectors; with None, CommonTrigger skips the target search and fires.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能目标选择器
    /// </summary>
    public enum SelectorType
    {
        None = 0,
        Target = 1,
        Self = 2,
        AllEnemy = 3,
        AllFriend = 4,
        DeadFriend = 5,
        Summon = 6,
    }
}
