using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色参加的主题活动的入口：查找主题，把进度交给主题系统（ThemeProg 事件）
    /// </summary>
    public static class RoleThemeSystem
    {
        public static Theme GetTheme(this Role self, int id)
        {
            return self.Themes.Get(id);
        }

        public static Theme GetThemeByType(this Role self, int type)
        {
            foreach (Theme theme in self.Themes.Values)
            {
                if (theme.Type == type)
                {
                    return theme;
                }
            }
            return null;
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
