namespace ETModel
{
    /// <summary>
    /// 试炼节点
    /// </summary>
    public class TrialNodeEns : DEntity
    {
        public int NodeId { get => this.m_Data.QueryInt("NodeId"); set => this.Set("NodeId", value); }

        /// <summary>
        /// 事件类型（TrialEventType）
        /// </summary>
        public int Type { get => this.m_Data.QueryInt("Type"); set => this.Set("Type", value); }

        /// <summary>
        /// 在此节点招募的单位
        /// </summary>
        public long PubUnit { get => this.m_Data.QueryLong("PubUnit"); set => this.Set("PubUnit", value); }
    }
}
