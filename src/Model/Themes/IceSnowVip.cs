namespace ETModel
{
    /// <summary>
<<<<<<< HEAD
    /// 冰雪 VIP：购买后冰雪宫殿的钻石奖池加两成
    /// </summary>
    public class IceSnowVip : ThemeVip
=======
    /// 限时抽卡特惠礼包：ProgValue 为可领取的份数
    /// </summary>
    public class IceSnowVip : Theme
>>>>>>> main
    {
        public IceSnowVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
