/*
 * GetDailyTasks picks out the task pool rows flagged Daily and builds a fresh Id-keyed dictionary
 * of them on each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 任务池：Daily 的为每日任务（进度记在每日记录 TaskGroupType.TaskPoolDaily 下）
    /// </summary>
    public class TaskPoolConfig : IConfig
    {
        public int Id { get; set; }

        public bool Daily { get; set; }
    }

    public class TaskPoolConfigCategory : ConfigCategory<TaskPoolConfigCategory, TaskPoolConfig>
    {
        public Dictionary<int, TaskPoolConfig> GetDailyTasks() => this.m_Configs.Where(p => p.Value.Daily).ToDictionary(p => p.Key, p => p.Value);
    }
}
