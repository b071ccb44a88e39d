namespace ETModel
{
    /// <summary>
    /// 排行榜类型
    /// </summary>
    public static class RankingType
    {
        /// <summary>
        /// 挑战副本进度：章*100+关
        /// </summary>
        public const int ChallengeDungeon = 40;
    }
}
