/*
 * Static wrappers that forward to the theme's own config: the whole ThemesConfig, or only its
 * DropProp percentage.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题的配置读取
    /// </summary>
    public static class ThemeExtension
    {
        public static ThemesConfig GetConfig(Theme theme) => theme.GetConfig();

        /// <summary>
        /// 关卡掉落的概率（百分比）
        /// </summary>
        public static int GetDropItemProp(Theme theme) => theme.GetConfig().DropProp;
    }
}
