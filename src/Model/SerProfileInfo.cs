/*
 * Wraps a server-only key-value record for a role. Typed properties read through m_Data queries
 * and write through Set, and Contains and Remove work on raw keys. Race tower counts are stored
 * next to RaceTowerDay, the start time of the day they belong to, and the extra-count purchase day
 * is kept separately in RaceTowerTime.
 */
namespace ETModel
{
    /// <summary>
    /// 只在服务器使用的档案：统计、排行与次数
    /// </summary>
    public class SerProfileInfo : DEntity
    {
        /// <summary>
        /// Checks only whether the key is present in the stored data, regardless of its value.
        /// </summary>
        public bool Contains(string key) => this.m_Data.ContainsKey(key);

        /// <summary>
        /// 设备推送令牌
        /// </summary>
        public string FirebaseToken { get => this.m_Data.QueryString("FirebaseToken"); set => this.Set("FirebaseToken", value); }

        public void Remove(string key)
        {
            // Marks the profile dirty only when a key was actually removed, so removing an absent
            // key leaves the dirty state as it was.
            if (this.m_Data.Remove(key))
            {
                this.SetDirty();
            }
        }

        /// <summary>
        /// 本次登录以来获得的钻石
        /// </summary>
        public long GainDiamond { get => this.m_Data.QueryLong("GainDiamond"); set => this.Set("GainDiamond", value); }

        /// <summary>
        /// 本次登录以来使用的钻石
        /// </summary>
        public long UseDiamond { get => this.m_Data.QueryLong("UseDiamond"); set => this.Set("UseDiamond", value); }

        /// <summary>
        /// 各势力最强英雄的战力：{势力: 战力}
        /// </summary>
        public DData RankHeroPower { get => this.m_Data.QueryData("RankHeroPower"); set => this.Set("RankHeroPower", value); }

        /// <summary>
        /// 全区最强英雄的战力
        /// </summary>
        public long RankZoneHeroPower { get => this.m_Data.QueryLong("RankZoneHeroPower"); set => this.Set("RankZoneHeroPower", value); }

        /// <summary>
        /// 购买势力塔额外次数的那天（开始时间），结算后清零
        /// </summary>
        public int RaceTowerTime { get => this.m_Data.QueryInt("RaceTowerTime"); set => this.Set("RaceTowerTime", value); }

        /// <summary>
        /// 势力塔挑战次数那天的开始时间
        /// </summary>
        public int RaceTowerDay { get => this.m_Data.QueryInt("RaceTowerDay"); set => this.Set("RaceTowerDay", value); }

        /// <summary>
        /// 当天各势力塔的挑战次数：{势力: 次数}
        /// </summary>
        public DData RaceTowerTimes { get => this.m_Data.QueryData("RaceTowerTimes"); set => this.Set("RaceTowerTimes", value); }

        /// <summary>
        /// 各势力塔最近一次胜利的时间：{势力: 时间}
        /// </summary>
        public DData LastRaceTowerTime { get => this.m_Data.QueryData("LastRaceTowerTime"); set => this.Set("LastRaceTowerTime", value); }

        /// <summary>
        /// 待领取的充值返利（钻石）
        /// </summary>
        public int ChargeRebate { get => this.m_Data.QueryInt("ChargeRebate"); set => this.Set("ChargeRebate", value); }
    }
}
