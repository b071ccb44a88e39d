using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 默认的主题活动调度器（ThemesConfig.Handler 为空的活动）
    /// </summary>
    public class Theme_Common : AThemeHandler
    {
    }
}
