/*
 * Shop rows list candidate goods, and the category opens shops for a role when a feature unlocks.
 * TryUnlock creates a ShopEns for each shop of that unlock kind that the role lacks and stocks it
 * through RandomGoods.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 商店：功能 UnlockKind 解锁时开放；每次刷新从 Goods 中抽 GoodsNum 件
    /// </summary>
    public class ShopsConfig : IConfig
    {
        public int Id { get; set; }

        public int UnlockKind { get; set; }

        public int[] Goods { get; set; }

        public int GoodsNum { get; set; }

        /// <summary>
        /// 手动刷新花费的钻石
        /// </summary>
        public int RefreshCost { get; set; }

        public List<int> RandomGoods(RandomX random)
        {
            // Copies Goods so the shuffle never reorders the row's own array. A null Goods is
            // treated as empty.
            List<int> goods = new List<int>(this.Goods ?? new int[0]);
            random.Disorder(goods);
            // Keeps the first GoodsNum entries after the shuffle, capped by the list size. With 8
            // goods and GoodsNum 5 it returns 5, and with 3 goods it returns 3.
            return goods.GetRange(0, System.Math.Min(this.GoodsNum, goods.Count));
        }
    }

    public class ShopsConfigCategory : ConfigCategory<ShopsConfigCategory, ShopsConfig>
    {
        /// <summary>
        /// 功能 unlockKind 解锁时开放它的商店
        /// </summary>
        public void TryUnlock(Role role, int unlockKind)
        {
            foreach (ShopsConfig config in this.Values)
            {
                // Shops already in role.Shops, keyed by id string, are skipped, so repeated calls
                // do not re-roll existing stock.
                if (config.UnlockKind != unlockKind || role.Shops.Contains(config.Id.ToString()))
                {
                    continue;
                }
                // The new entry is cast to ShopEns and then given its id and a random stock drawn
                // with the shared RandomX.I.
                ShopEns shop = (ShopEns)role.Shops.New(config.Id.ToString(), new DData());
                shop.ID = config.Id;
                shop.Goods = config.RandomGoods(RandomX.I);
            }
        }
    }
}
