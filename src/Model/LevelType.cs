namespace ETModel
{
    /// <summary>
    /// 关卡类型：LevelBonusConfig.Id 为类型加层数；势力塔为 56000 + 1000 * (势力 - 1)
    /// </summary>
    public enum LevelType
    {
        Main = 10000,
        RaceTower = 56000,
    }
}
