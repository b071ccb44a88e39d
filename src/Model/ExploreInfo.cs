namespace ETModel
{
    /// <summary>
    /// 探索：离线挂机收益按时间累积，有上限
    /// </summary>
    public class ExploreInfo : DEntity
    {
        /// <summary>
        /// 上次结算时间
        /// </summary>
        public int BalanceTime { get => this.m_Data.QueryInt("BalanceTime"); set => this.Set("BalanceTime", value); }

        /// <summary>
        /// 已累积的挂机时间（秒）
        /// </summary>
        public int BalanceValue { get => this.m_Data.QueryInt("BalanceValue"); set => this.Set("BalanceValue", value); }
    }
}
