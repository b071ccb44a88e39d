namespace ETModel
{
    /// <summary>
    /// 按活动进度分档领奖的活动
    /// </summary>
    public interface IPlayRewardable
    {
    }
}
