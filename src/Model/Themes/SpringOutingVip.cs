/*
 * A shop-purchasable theme with no members of its own besides the forwarding constructor.
 */
namespace ETModel
{
    /// <summary>
    /// 许愿池特惠礼包：ProgValue 为可领取的份数
    /// </summary>
    public class SpringOutingVip : Theme, IShopPurchasable
    {
        public SpringOutingVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
