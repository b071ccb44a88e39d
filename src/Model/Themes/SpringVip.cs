namespace ETModel
{
    /// <summary>
    /// 春日 VIP：购买后补发春日约会已领任务的 VIP 奖励
    /// </summary>
    public class SpringVip : ThemeVip
    {
        public SpringVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
