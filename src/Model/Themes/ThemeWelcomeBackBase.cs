/*
 * Derives day counts and an in-period check from StartTime and GetJoinLimitTime. GetPastDays
 * counts from 1 on the start day, so a start yesterday gives 2.
 */
namespace ETModel
{
    /// <summary>
    /// 回归活动：回归期为活动开始到停止参加的时间（GetJoinLimitTime）
    /// </summary>
    public abstract class ThemeWelcomeBackBase : Theme
    {
        protected ThemeWelcomeBackBase(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// 回归期开始那天的零点
        /// </summary>
        public int StartupTime => DateMgr.Game.GetDayStartTime(this.StartTime);

        /// <summary>
        /// 回归期已过的天数（今天为第几天）
        /// </summary>
        public int GetPastDays() => (DateMgr.Game.GetDayStartTime() - this.StartupTime) / DateMgr.Game.SecondADay + 1;

        /// <summary>
        /// Half-open range: true from StartTime up to, but not including, the join limit time.
        /// </summary>
        public bool IsInStartupState() => DateMgr.Game.Now >= this.StartTime && DateMgr.Game.Now < this.GetJoinLimitTime();
    }
}
