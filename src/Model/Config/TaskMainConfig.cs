/*
 * Main quest rows carry only an Id; the category hands callers its Id-keyed row dictionary.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 主线任务：每条主线的任务等级记在 TaskInfo.MainTasks
    /// </summary>
    public class TaskMainConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class TaskMainConfigCategory : ConfigCategory<TaskMainConfigCategory, TaskMainConfig>
    {
        public Dictionary<int, TaskMainConfig> GetAllMainTaskConfig() => this.m_Configs;
    }
}
