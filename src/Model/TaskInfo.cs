namespace ETModel
{
    /// <summary>
    /// 任务进度：按任务类型累积的记录、每周进度、追加奖励的条件值
    /// </summary>
    public class TaskInfo : DEntity
    {
        /// <summary>
        /// {任务类型: 进度}
        /// </summary>
        public DData Records { get => this.m_Data.QueryData("Records"); set => this.Set("Records", value); }

        /// <summary>
        /// 本周开始时间
        /// </summary>
        public int WeekTime { get => this.m_Data.QueryInt("WeekTime"); set => this.Set("WeekTime", value); }

        /// <summary>
        /// {每周任务 id: 进度}
        /// </summary>
        public DData Weekly { get => this.m_Data.QueryData("Weekly"); set => this.Set("Weekly", value); }

        /// <summary>
        /// {条件类型: 达到的值}
        /// </summary>
        public DData AppendBonus { get => this.m_Data.QueryData("AppendBonus"); set => this.Set("AppendBonus", value); }

        /// <summary>
        /// {主线任务 id: 任务等级}
        /// </summary>
        public DData MainTasks { get => this.m_Data.QueryData("MainTasks"); set => this.Set("MainTasks", value); }
    }
}
