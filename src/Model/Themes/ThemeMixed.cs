/*
 * Marked both shop-purchasable and play-rewardable, with no members beyond the forwarding
 * constructor.
 */
namespace ETModel
{
    /// <summary>
    /// 混合礼包：充值档位发 VIP 奖励并记购买次数
    /// </summary>
    public class ThemeMixed : Theme, IShopPurchasable, IPlayRewardable
    {
        public ThemeMixed(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
