/*
 * Board type ids 21, 22 and 23 for trial tower totals and the ladder.
 */
namespace ETModel
{
    /// <summary>
    /// 有名字的排行榜类型
    /// </summary>
    public static class RankType
    {
        public const int TrialTowerAllTotal = 21;
        public const int TrialTowerSingleTotal = 22;
        public const int Ladder = 23;
    }
}
