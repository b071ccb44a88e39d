namespace ETModel
{
    /// <summary>
    /// 集结冲刺计时器的状态：状态值为已截止竞猜的轮数
    /// </summary>
    public static class RallyRushState
    {
        /// <summary>
        /// 第 round 轮截止竞猜时的状态
        /// </summary>
        public static int GetRoundState(int round) => round;

        /// <summary>
        /// 状态 state 时已截止的轮数
        /// </summary>
        public static int GetRound(int state) => state;
    }
}
