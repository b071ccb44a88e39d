/*
 * Adds a lock flag to the Halloween wish theme rows; the category tells its base to build rows of
 * this type.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 万圣节祝愿主题表的行：HasLock 的奖励固定，不能选或取消
    /// </summary>
    public class HalloweenWishConfig : ThemeConfig
    {
        public bool HasLock { get; set; }
    }

    public class HalloweenWishConfigCategory : ThemeConfigCategory
    {
        protected override Type RowType => typeof(HalloweenWishConfig);
    }
}
