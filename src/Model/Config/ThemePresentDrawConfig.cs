/*
 * Draw cost rows give the item and count spent on a draw, exposed through IThemePresentDrawConfig.
 */
namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的抽奖消耗（主题分表的行，Id 为第几次抽）
    /// </summary>
    public class ThemePresentDrawConfig : ThemeConfig, IThemePresentDrawConfig
    {
        public int DrawItem { get; set; }

        public int DrawNum { get; set; }
    }

    public class ThemePresentDrawConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemePresentDrawConfig);
    }
}
