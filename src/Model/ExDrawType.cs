namespace ETModel
{
    /// <summary>
    /// 抽卡的档次：SS/SSS/SSSS 英雄、暗影英雄；None 与 All 不限
    /// </summary>
    public enum ExDrawType
    {
        None = 0,
        SS = 1,
        SSS = 2,
        SSSS = 3,
        Dimming = 4,
        All = 5,
    }
}
