namespace ETHotfix
{
    /// <summary>
    /// 固定常数
    /// </summary>
    public static class GlobalConstant
    {
        /// <summary>
        /// 试炼山谷的全部上阵槽位（HpP/CdP/HolyP 按此顺序）
        /// </summary>
        public static readonly int[] AllTrialSlot = { 101, 102, 103, 104, 105, 106, 201, 202 };

        /// <summary>
        /// 机械师（炮台机器人）的槽位
        /// </summary>
        public static readonly int TurretRoboteSlot = 302;

        /// <summary>
        /// 答题活动持续的天数
        /// </summary>
        public static readonly int QuestionDay = 7;
    }
}
