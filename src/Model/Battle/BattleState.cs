/*
 * Battle states: 0 to 2 track a running battle, and 3 to 7 are stages recorded for analytics.
 */
namespace ETHotfix
{
    /// <summary>
    /// 战斗状态
    /// </summary>
    public enum BattleState
    {
        None = 0,
        Fighting = 1,
        Over = 2,
        // 以下为数据分析记录的战斗阶段
        BattleStart = 3,
        BattleWin = 4,
        BattleDefeat = 5,
        Quik = 6,
        Sweep = 7,
    }
}
