/*
 * Clears the ThemeBoss module's data for one theme, found by id through GetHandler; an id with no
 * handler leaves the module untouched.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 大区的活动全服数据（ZoneThemeComponent 即 ThemeComponent：所有角色在本进程，全服数据就在它的模块里）
    /// </summary>
    public static class ZoneThemeComponentSystem
    {
        /// <summary>
        /// 活动 Boss 本期的全服阶段与累计伤害清零
        /// </summary>
        public static void Reset(ThemeComponent self, int id)
        {
            IThemeHandler handler = self.GetHandler(id);
            if (handler != null)
            {
                self.GetModule(nameof(ThemeBoss)).Clear(handler);
            }
        }
    }
}
