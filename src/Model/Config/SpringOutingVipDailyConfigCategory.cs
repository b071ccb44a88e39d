namespace ETModel
{
    /// <summary>
    /// 许愿池特惠礼包每份的奖励（主题分表，0 档的第一项奖励）
    /// </summary>
    public class SpringOutingVipDailyConfigCategory : ThemeConfigCategory
    {
    }
}
