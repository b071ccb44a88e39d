/*
 * Rerolls a shop's goods from its config's random goods table; a shop with no config keeps its
 * current goods.
 */
using ETModel;

namespace ETHotfix
{
    public static class ShopExtension
    {
        /// <summary>
        /// 按配置重新抽取商品
        /// </summary>
        public static void RefreshShopGood(this ShopEns self)
        {
            ShopsConfig config = ShopsConfigCategory.Instance.Get(self.ID);
            if (config == null)
            {
                return;
            }
            // The whole goods list is replaced, not merged.
            self.Goods = config.RandomGoods(RandomX.I);
        }
    }
}
