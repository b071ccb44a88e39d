namespace ETHotfix
{
    /// <summary>
    /// 特性绑定目标：0 自身，1 己方队伍，2 敌方队伍，3 自身（重置），4 绑定目标，5 绑定己方队伍
    /// </summary>
    public enum FeatureTarget
    {
        Self = 0,
        ETeam = 1,
        BindEnemyTeam = 2,
        SelfReset = 3,
        BindTarget = 4,
        BindTeam = 5,
    }
}
