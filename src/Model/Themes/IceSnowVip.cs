/*
 * Declares a shop-purchasable theme that adds nothing beyond passing its constructor arguments to
 * Theme.
 */
namespace ETModel
{
    /// <summary>
    /// 限时抽卡特惠礼包：ProgValue 为可领取的份数
    /// </summary>
    public class IceSnowVip : Theme, IShopPurchasable
    {
        public IceSnowVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
