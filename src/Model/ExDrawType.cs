namespace ETModel
{
    /// <summary>
    /// 橙色英雄的细分召唤档位；None 只出普通英雄，All 不限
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
