namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的档（主题配置行）
    /// </summary>
    public class ThemePresentConfig : ThemeConfig, IThemePresentConfig
    {
        public int MinDraw { get; set; }

        public int Weight { get; set; }
    }
}
