namespace ETModel
{
    /// <summary>
    /// 踏青 VIP：购买后踏青赛车的钻石奖池加两成
    /// </summary>
    public class SpringOutingVip : ThemeVip
    {
        public SpringOutingVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
