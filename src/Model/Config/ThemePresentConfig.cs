/*
 * Percentage-progress reward rows. The interface's Group is answered with PresentGroup, while the
 * inherited Group keeps the table's own grouping.
 */
namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的档（主题分表的行）：第 MinDraw 次抽奖起可抽中，Weight 为权重，PresentGroup 为奖励组
    /// （表的 Group 列是分表的分组，各档都在组 0）
    /// </summary>
    public class ThemePresentConfig : ThemeConfig, IThemePresentConfig
    {
        public int MinDraw { get; set; }

        public int Weight { get; set; }

        public int PresentGroup { get; set; }

        int IThemePresentConfig.Group => this.PresentGroup;
    }

    public class ThemePresentConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemePresentConfig);
    }
}
