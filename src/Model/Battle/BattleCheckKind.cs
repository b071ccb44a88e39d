namespace ETHotfix
{
    /// <summary>
    /// 战斗校验方式：Battle 等待战斗服结果，Direct 立即返回并比对结果，Lazy 只投递
    /// </summary>
    public enum BattleCheckKind
    {
        Default = 0,
        Battle = 1,
        Direct = 2,
        Lazy = 3,
    }
}
