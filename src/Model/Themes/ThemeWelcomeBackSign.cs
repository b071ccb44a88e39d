/*
 * Checks whether the comeback sign-in reward for a given day can be claimed, returning null when
 * it can or an error key otherwise.
 */
namespace ETModel
{
    /// <summary>
    /// 回归签到：第 day 天（回归期第几天，分表的档位 No）起可领当天的签到奖励
    /// </summary>
    public class ThemeWelcomeBackSign : ThemeWelcomeBackBase
    {
        public ThemeWelcomeBackSign(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// 第 day 天的签到奖励能否领：null 为可领，否则为错误键
        /// </summary>
        public string CheckSignReward(int day)
        {
            ThemeConfig config = this.GetConfig(day);
            if (config == null || !this.IsInStartupState())
            {
                return "Data_Error";
            }
            // The checks run in order: missing config or not started, then a day beyond
            // GetPastDays (3 past days allow day 3 but not day 4), then already claimed.
            if (day > this.GetPastDays())
            {
                return "Activity_NotFinish";
            }
            return this.IsBonused(config.Id) ? "Activity_Bonused" : null;
        }
    }
}
