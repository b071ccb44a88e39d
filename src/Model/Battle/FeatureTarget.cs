namespace ETHotfix
{
    /// <summary>
    /// 特性绑定目标：0 自身，1 己方队伍，2 敌方队伍
    /// </summary>
    public enum FeatureTarget
    {
        BindEnemyTeam = 2,
    }
}
