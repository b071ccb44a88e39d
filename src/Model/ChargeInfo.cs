/*
 * Persisted charge state: VIP level and card timestamps stored as longs under their property
 * names. Month, season and fantasy cards hold expiry times while the feature card holds a purchase
 * time, so checks on them must compare differently.
 */
namespace ETModel
{
    /// <summary>
    /// 充值：VIP 等级、月卡与季卡的到期时间、特权卡
    /// </summary>
    public class ChargeInfo : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public long MonthCardTime { get => this.m_Data.QueryLong("MonthCardTime"); set => this.Set("MonthCardTime", value); }

        public long SeasonCardTime { get => this.m_Data.QueryLong("SeasonCardTime"); set => this.Set("SeasonCardTime", value); }

        /// <summary>
        /// 特权卡的购买时间
        /// </summary>
        public long FeatureCardTime { get => this.m_Data.QueryLong("FeatureCardTime"); set => this.Set("FeatureCardTime", value); }

        /// <summary>
        /// 幻想卡的到期时间
        /// </summary>
        public long FantasyCardTime { get => this.m_Data.QueryLong("FantasyCardTime"); set => this.Set("FantasyCardTime", value); }
    }
}
