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
            return self.Themes.Get(id) as T;
        }

        /// <summary>
        /// 角色参加的某类（ThemesConfig.ThemeId）活动中的第一个
        /// </summary>
        public static Theme GetThemeByType(this Role self, int type)
        {
            foreach (Theme theme in self.Themes.Values)
            {
                if (theme.GetConfig()?.ThemeId == type)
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

        public static void AddThemeProg(this Role self, int type, int value = 1, int cond = 0)
        {
            if (self.GetThemeByType(type) == null)
            {
                return;
            }
            Game.EventSystem.Publish(EventIdType.ThemeProg, self, type, value, cond);
        }
    }
}
