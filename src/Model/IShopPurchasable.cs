namespace ETModel
{
    /// <summary>
    /// 可用钻石或充值购买档位的活动
    /// </summary>
    public interface IShopPurchasable
    {
    }
}
