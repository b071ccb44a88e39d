namespace ETModel
{
    /// <summary>
    /// 关卡类型：LevelBonusConfig.Id 为类型加层数；势力塔为 56000 + 1000 * (势力 - 1)；
    /// 挑战副本（队伍组 42）的关卡在 LevelConfig 中以 42000 为章、章 * 10 + 关为关
    /// </summary>
    public enum LevelType
    {
        Main = 10000,
        RaceTower = 56000,
        ChallengeDungeon = 42000,
    }
}
