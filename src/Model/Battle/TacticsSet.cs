/*
 * Eight tactic switches numbered 0 through 7, so each value doubles as its tactic position's
 * index.
 */
namespace ETHotfix
{
    /// <summary>
    /// 战斗战术开关：玩家设置的战术位（PlayerProfile 的战术位 0-7），按顺序记入战斗参数 tactics
    /// </summary>
    public enum TacticsSet
    {
        Tactics1 = 0,
        Tactics2 = 1,
        Tactics3 = 2,
        Tactics4 = 3,
        Tactics5 = 4,
        Tactics6 = 5,
        Tactics7 = 6,
        Tactics8 = 7,
    }
}
