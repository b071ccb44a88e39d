namespace ETModel
{
    /// <summary>
    /// 钻石大冒险
    /// </summary>
    public class DiamondAdventureInfo : DEntity
    {
        /// <summary>
        /// 已通过的层
        /// </summary>
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        /// <summary>
        /// 所在节点
        /// </summary>
        public int InNode { get => this.m_Data.QueryInt("InNode"); set => this.Set("InNode", value); }

        /// <summary>
        /// 当前节点的结果（GameResult）
        /// </summary>
        public int State { get => this.m_Data.QueryInt("State"); set => this.Set("State", value); }

        /// <summary>
        /// 上次每日重置那天的开始时间
        /// </summary>
        public int DailyTime { get => this.m_Data.QueryInt("DailyTime"); set => this.Set("DailyTime", value); }

        /// <summary>
        /// 任务进度：{任务 id: 值}
        /// </summary>
        public DData Tasks { get => this.m_Data.QueryData("Tasks"); set => this.Set("Tasks", value); }
    }
}
