namespace ETModel
{
    /// <summary>
    /// 活动类型
    /// </summary>
    public enum ActivityType
    {
        None = 0,

        /// <summary>
        /// 连锁许愿
        /// </summary>
        ChainGift = 1,

        /// <summary>
        /// 英雄增益
        /// </summary>
        HeroBoost = 2,

        /// <summary>
        /// 每日签到
        /// </summary>
        DailySign = 3,

        /// <summary>
        /// 冒险之旅（VIP 成长）
        /// </summary>
        AdventureAct = 4,
    }
}
