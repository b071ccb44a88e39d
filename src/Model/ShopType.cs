/*
 * Names shop config ids that code refers to directly.
 */
namespace ETModel
{
    /// <summary>
    /// 有名字的商店（ShopsConfig.Id）
    /// </summary>
    public static class ShopType
    {
        public const int HeroSpiritCharge = 30;
    }
}
