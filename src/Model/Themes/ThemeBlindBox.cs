/*
 * Marks a theme as shop-purchasable and otherwise relies entirely on Theme.
 */
namespace ETModel
{
    /// <summary>
    /// 盲盒：每次购买从未开出的档位中按价值权重开出一档（ProgValue 为已开次数）
    /// </summary>
    public class ThemeBlindBox : Theme, IShopPurchasable
    {
        public ThemeBlindBox(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
