namespace ETModel
{
    /// <summary>
    /// 试炼节点
    /// </summary>
    public class TrialNodeEns : DEntity
    {
        /// <summary>
        /// 在此节点招募的单位
        /// </summary>
        public long PubUnit { get => this.m_Data.QueryLong("PubUnit"); set => this.Set("PubUnit", value); }
    }
}
