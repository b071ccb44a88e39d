namespace ETModel
{
    /// <summary>
    /// 事件名（Game.EventSystem.Publish 的类型）
    /// </summary>
    public static class EventIdType
    {
        /// <summary>
        /// 任务进度：(Role, 任务类型, 增加的进度)
        /// </summary>
        public const string TaskProg = "TaskProg";

        /// <summary>
        /// 英雄升品：(Role, 单位配置 id, 新品质)
        /// </summary>
        public const string OnUnitQualityLevelUp = "OnUnitQualityLevelUp";
    }
}
