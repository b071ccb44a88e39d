namespace ETModel
{
    /// <summary>
    /// 有免费领取档位的活动
    /// </summary>
    public interface IFreeRewardable
    {
    }
}
