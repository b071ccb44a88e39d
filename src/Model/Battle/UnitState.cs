/*
 * Action states a unit can show, running from None (0) to Die (5).
 */
namespace ETHotfix
{
    /// <summary>
    /// 单位动作状态
    /// </summary>
    public enum UnitState
    {
        None = 0,
        Idle = 1,
        Move = 2,
        Attack = 3,
        Skill = 4,
        Die = 5,
    }
}
