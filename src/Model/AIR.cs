namespace ETModel
{
    /// <summary>
    /// 常用奖励道具 id
    /// </summary>
    public enum AIR
    {
        DIAMOND = 1002,
        RELIC_POINT = 1071,
    }
}
