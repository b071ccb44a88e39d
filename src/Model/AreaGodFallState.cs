/*
 * Numbers the season states consecutively from 1 to 15, with each round's match state directly
 * followed by its battle state. The helpers below depend on that ordering.
 */
namespace ETModel
{
    /// <summary>
    /// 神之陨落赛季的状态（季度定时器的节点）：开季、六轮的匹配与战斗、结算、结束
    /// </summary>
    public static class AreaGodFallState
    {
        public const int SeasonBegin = 1;
        public const int Round1Match = 2;
        public const int Round1Battle = 3;
        public const int Round2Match = 4;
        public const int Round2Battle = 5;
        public const int Round3Match = 6;
        public const int Round3Battle = 7;
        public const int Round4Match = 8;
        public const int Round4Battle = 9;
        public const int Round5Match = 10;
        public const int Round5Battle = 11;
        public const int Round6Match = 12;
        public const int Round6Battle = 13;
        public const int SeasonBalance = 14;
        public const int SeasonFinish = 15;

        /// <summary>
        /// True from SeasonBegin up to but not including SeasonBalance, which means states 1 to 13.
        /// </summary>
        public static bool InSeason(int state) => state >= SeasonBegin && state < SeasonBalance;

        /// <summary>
        /// 在某状态中报名的成员从下一个状态起参加匹配
        /// </summary>
        public static int GetJoinState(int state) => state + 1;

        /// <summary>
        /// For example, a member who joined during state 2 gets joinState 3, so it can match from
        /// state 3 through 13. The check always fails once state reaches 14.
        /// </summary>
        public static bool CanMatch(int state, int joinState) => InSeason(state) && state >= joinState;
    }
}
