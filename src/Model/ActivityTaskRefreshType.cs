namespace ETModel
{
    /// <summary>
    /// 活动任务的进度类型
    /// </summary>
    public static class ActivityTaskRefreshType
    {
        /// <summary>
        /// 花园兑换（城堡冲刺消耗道具）
        /// </summary>
        public const int GardenExchange = 16;
    }
}
