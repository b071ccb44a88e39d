namespace ETModel
{
    /// <summary>
    /// 有名字的主题玩法 id（ThemesConfig.ThemeId）
    /// </summary>
    public enum ThemeID
    {
        /// <summary>
        /// 带累计次数奖励的心愿抽卡
        /// </summary>
        WishDrawTimes = 47,
    }
}
