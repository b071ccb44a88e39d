namespace ETModel
{
    /// <summary>
<<<<<<< HEAD
    /// 踏青 VIP：购买后踏青赛车的钻石奖池加两成
    /// </summary>
    public class SpringOutingVip : ThemeVip
=======
    /// 许愿池特惠礼包：ProgValue 为可领取的份数
    /// </summary>
    public class SpringOutingVip : Theme
>>>>>>> main
    {
        public SpringOutingVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
