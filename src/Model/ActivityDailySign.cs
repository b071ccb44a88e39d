/*
 * Adds daily sign-in counters to an activity; each lives in the shared data under its property
 * name, so the base Clear resets them all while keeping ID.
 */
namespace ETModel
{
    /// <summary>
    /// 每日签到：第 Loops 轮，今天签了 DailyTimes 次，已签 Times 天，ProgValue 为下一次签到的天数
    /// </summary>
    public class ActivityDailySign : Activity
    {
        public int Loops { get => this.m_Data.QueryInt("Loops"); set => this.Set("Loops", value); }

        public int DailyTimes { get => this.m_Data.QueryInt("DailyTimes"); set => this.Set("DailyTimes", value); }

        public int Times { get => this.m_Data.QueryInt("Times"); set => this.Set("Times", value); }

        public int ProgValue { get => this.m_Data.QueryInt("ProgValue"); set => this.Set("ProgValue", value); }
    }
}
