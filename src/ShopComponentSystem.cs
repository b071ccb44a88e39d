/*
 * Handles a shop refresh request. It finds the role's shop from the "id" argument, charges the
 * configured diamond cost unless free is set, rerolls the goods through RefreshShopGood, and
 * replies with the shop's read-only data. A missing shop or config answers Data_Error. A short
 * balance answers NotEnough_Diamond before anything is spent or rerolled.
 */
using ETModel;

namespace ETHotfix
{
    public static class ShopComponentSystem
    {
        /// <summary>
        /// 刷新商店 args.id 的商品；不免费时花费配置的钻石。回复商店数据
        /// </summary>
        public static DData SHOP_REFRESH(this ShopComponent self, Role role, DData args, bool free)
        {
            ShopEns shop = role.GetShop(args.QueryInt("id"));
            // The config lookup is skipped for a missing shop, so both cases fall into the same
            // Data_Error reply.
            ShopsConfig config = shop == null ? null : ShopsConfigCategory.Instance.Get(shop.ID);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Free refreshes and shops whose RefreshCost is 0 or below skip the charge entirely.
            if (!free && config.RefreshCost > 0)
            {
                // The balance is checked before spending, so a failed request leaves both the
                // diamonds and the goods unchanged.
                if (!role.CheckDiamond(config.RefreshCost))
                {
                    return ResponseUtil.CommonError(nameof(CommonErrors.NotEnough_Diamond));
                }
                role.UseDiamond(config.RefreshCost, "商店刷新");
            }
            shop.RefreshShopGood();
            return new DData("shop", shop.GetReadOnlyData());
        }
    }
}
