namespace ETHotfix
{
    /// <summary>
    /// 队伍类型
    /// </summary>
    public enum TeamType
    {
        CrazyAfker = 11,
        ArenaDefence = 17,
    }
}
