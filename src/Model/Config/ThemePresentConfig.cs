namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的档（主题分表的行）：第 MinDraw 次抽奖起可抽中，Weight 为权重，Group 为奖励组
    /// </summary>
    public class ThemePresentConfig : ThemeConfig, IThemePresentConfig
    {
        public int MinDraw { get; set; }

        public int Weight { get; set; }
    }

    public class ThemePresentConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemePresentConfig);
    }
}
