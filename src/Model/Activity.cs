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

        /// <summary>
        /// 已领的奖励档与 VIP 奖励档
        /// </summary>
        public static readonly DBits<Activity> BonusFlag = new DBits<Activity>("BonusFlag");

        public static readonly DBits<Activity> VipBonusFlag = new DBits<Activity>("VipBonusFlag");

        /// <summary>
        /// 清空进度，保留配置 id
        /// </summary>
        public void Clear()
        {
            int id = this.ID;
            this.m_Data.Clear();
            this.ID = id;
        }
    }
}
