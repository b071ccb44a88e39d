namespace ETModel
{
    /// <summary>
    /// 商店
    /// </summary>
    public class ShopComponent : SingleComponent<ShopComponent>
    {
    }
}
