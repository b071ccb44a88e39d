namespace ETModel
{
    /// <summary>
    /// 推送礼包：条件达到时给角色推一个限时礼包
    /// </summary>
    public class GiftPackComponent : SingleComponent<GiftPackComponent>
    {
        /// <summary>
        /// 堡垒升级礼包（条件值为等级）
        /// </summary>
        public const int Level = 3;

        /// <summary>
        /// 部件品质礼包（条件值为品质）
        /// </summary>
        public const int PartQuality = 4;
    }
}
