/*
 * Shop-purchasable theme with no members of its own; ThemeHeroBoostGift builds on it.
 */
namespace ETModel
{
    /// <summary>
    /// 前置礼包：充值后记购买次数（邮件发放时先挂起）
    /// </summary>
    public class ThemeFrontGift : Theme, IShopPurchasable
    {
        public ThemeFrontGift(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
