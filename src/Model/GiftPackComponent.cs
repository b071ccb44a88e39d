namespace ETModel
{
    /// <summary>
    /// 限时礼包的推送
    /// </summary>
    public class GiftPackComponent : SingleComponent<GiftPackComponent>
    {
        /// <summary>
        /// 礼包类型：组件单位解锁新品质
        /// </summary>
        public const int PartQuality = 4;
    }
}
