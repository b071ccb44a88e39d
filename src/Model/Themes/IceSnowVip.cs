namespace ETModel
{
    /// <summary>
    /// 冰雪 VIP：购买后冰雪宫殿的钻石奖池加两成
    /// </summary>
    public class IceSnowVip : ThemeVip
    {
        public IceSnowVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
