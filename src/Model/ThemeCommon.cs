/*
 * A general-purpose theme entity that adds no members of its own; all behaviour comes from Theme
 * and the interfaces it declares.
 */
namespace ETModel
{
    /// <summary>
    /// 通用主题活动：进度分档奖励、钻石/充值购买、道具兑换与免费档
    /// </summary>
    public class ThemeCommon : Theme, IShopPurchasable, IShopExchangeable, IFreeRewardable, IPlayRewardable
    {
        public ThemeCommon(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
