/*
 * On each sync, marks the current day index as logged in on the role's ThemeWelcomeBackDaily
 * entry, but only while that entry reports its startup state.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 回归活动：角色每天登录时记下回归期的第几天登录过（每日奖励按登录天数补领）
    /// </summary>
    public class Theme_WelcomeBack : Theme_Common
    {
        public override void Sync(Role role)
        {
            base.Sync(role);
            if (role.GetTheme(this.ID) is ThemeWelcomeBackDaily theme && theme.IsInStartupState())
            {
                ThemeWelcomeBackDaily.LogInFlag.Set(theme, theme.GetPastDays(), true);
            }
        }
    }
}
