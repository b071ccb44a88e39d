namespace ETModel
{
    /// <summary>
    /// 角色的活动数据
    /// </summary>
    public class Activity : DEntity
    {
        /// <summary>
        /// ActivityConfig.Id
        /// </summary>
        public int ID { get => this.m_Data.QueryInt("ID"); set => this.Set("ID", value); }

        /// <summary>
        /// 上次结算时间
        /// </summary>
        public int BalanceTime { get => this.m_Data.QueryInt("BalanceTime"); set => this.Set("BalanceTime", value); }
    }
}
