/*
 * Two adjacent type ids, 1920 and 1921, used as keys for daily task records.
 */
namespace ETModel
{
    /// <summary>
    /// 任务组的每日记录类型：任务池每日任务的进度（子类型为任务 id）与当日活跃任务
    /// </summary>
    public static class TaskGroupType
    {
        public const int TaskPoolDaily = 1920;
        public const int Activity = 1921;
    }
}
