namespace ETModel
{
    /// <summary>
    /// 矿场
    /// </summary>
    public class LodeEns : DEntity
    {
        /// <summary>
        /// 矿场配置 id
        /// </summary>
        public int ID { get => this.m_Data.QueryInt("ID"); set => this.Set("ID", value); }

        /// <summary>
        /// 清空矿场进度，保留配置 id
        /// </summary>
        public void Clear()
        {
            int id = this.ID;
            this.m_Data.Clear();
            this.ID = id;
        }
    }
}
