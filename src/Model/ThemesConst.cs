/*
 * Holds fixed theme type ids for themes with hard-wired gameplay.
 */
namespace ETModel
{
    /// <summary>
    /// 主题表（ThemesConfig）里有固定玩法的主题类型（ThemeId）
    /// </summary>
    public static class ThemesConst
    {
        public const int GodFall = 177;
    }
}
