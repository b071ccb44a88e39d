namespace ETModel
{
    /// <summary>
    /// 区服杯赛与段位
    /// </summary>
    public class ZoneCupInfo : DEntity
    {
        /// <summary>
        /// 段位，0 为未加入
        /// </summary>
        public int Dan { get => this.m_Data.QueryInt("Dan"); set => this.Set("Dan", value); }

        /// <summary>
        /// 本期杯赛可以报名
        /// </summary>
        public bool CanJoin { get => this.m_Data.QueryBoolean("CanJoin"); set => this.Set("CanJoin", value); }
    }
}
