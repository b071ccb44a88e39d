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
    }
}
