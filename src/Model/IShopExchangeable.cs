namespace ETModel
{
    /// <summary>
    /// 可用道具兑换档位的活动商店
    /// </summary>
    public interface IShopExchangeable
    {
    }
}
