namespace ETModel
{
    /// <summary>
    /// 每日任务类型
    /// </summary>
    public static class DailyTaskType
    {
        public const int Strength = 1;
    }
}
