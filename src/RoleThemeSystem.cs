/*
 * Finds the themes a role has joined, by id, by configured type or by class, and forwards activity
 * progress to the shared ThemeComponent, which routes it to each theme's registered receivers.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色参加的主题活动的入口：查找主题，把进度交给主题系统的任务接收者
    /// </summary>
    public static class RoleThemeSystem
    {
        public static Theme GetTheme(this Role self, int id)
        {
            return self.Themes.Get(id);
        }

        public static T GetTheme<T>(this Role self, int id) where T : Theme
        {
            // Returns null when the id is absent or the theme is not a T.
            return self.Themes.Get(id) as T;
        }

        /// <summary>
        /// 角色参加的某类（ThemesConfig.ThemeId）活动中的第一个
        /// </summary>
        public static Theme GetThemeByType(this Role self, int type)
        {
            foreach (Theme theme in self.Themes.Values)
            {
                // A theme without a config is skipped, and the first match in container order
                // wins.
                if (theme.GetConfig()?.ThemeId == type)
                {
                    return theme;
                }
            }
            return null;
        }

        /// <summary>
        /// 角色参加的回归主活动
        /// </summary>
        public static Theme GetThemeWelcomeBackMain(this Role self)
        {
            foreach (Theme theme in self.Themes.Values)
            {
                // Matches subclasses of ThemeWelcomeBack too.
                if (theme is ThemeWelcomeBack)
                {
                    return theme;
                }
            }
            return null;
        }

        public static void RemoveTheme(this Role self, Theme theme)
        {
            self.Themes.Remove(theme.Index);
        }

        /// <summary>
        /// 活动进度：按进度类型交给各活动调度器注册的任务接收者
        /// </summary>
        public static void AddThemeProg(this Role self, int type, int value = 1, int cond = 0)
        {
            // cond is passed through to the receivers unchanged.
            SingleComponent<ThemeComponent>.Instance.AddTaskProg(self, type, value, cond);
        }
    }
}
