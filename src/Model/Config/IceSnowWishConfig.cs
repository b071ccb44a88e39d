/*
 * Ice-snow wish theme rows add a HasLock flag to ThemeConfig. The category reports
 * IceSnowWishConfig as its RowType.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 冰雪祝愿主题表的行：HasLock 的奖励固定，不能选或取消
    /// </summary>
    public class IceSnowWishConfig : ThemeConfig
    {
        public bool HasLock { get; set; }
    }

    public class IceSnowWishConfigCategory : ThemeConfigCategory
    {
        protected override Type RowType => typeof(IceSnowWishConfig);
    }
}
