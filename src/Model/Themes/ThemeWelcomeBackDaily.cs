/*
 * Adds a public login flag and returns the first config's bonus list as one day's reward.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 回归每日奖励：回归期内登录过的每一天（LogInFlag，第几天）可补领一份每日奖励（分表第一档）
    /// </summary>
    public class ThemeWelcomeBackDaily : ThemeWelcomeBackBase
    {
        public static readonly ThemeFlag LogInFlag = new ThemeFlag("LogIn");

        public ThemeWelcomeBackDaily(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// Null when no first config exists.
        /// </summary>
        public List<BonusInfo> GetWelcomeBackDailyBonusOneDay() => this.GetFirstConfig()?.GetBonusInfos();
    }
}
