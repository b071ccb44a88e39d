/*
 * Tracks a value that refills over time. Balance adds step for each whole period elapsed since
 * Time and moves Time forward only by the periods it used, so a partial period carries over to the
 * next call.
 */
namespace ETModel
{
    /// <summary>
    /// 随时间恢复的数值：从 Time 起每 period 秒加 step，到 cap 为止
    /// </summary>
    public class TimeFactory
    {
        public int Value;

        public long Time;

        private readonly bool m_StartNow;

        /// <summary>
        /// startNow：没有起始时间时从结算时刻开始计时
        /// </summary>
        public TimeFactory(int value, long time, bool startNow)
        {
            this.Value = value;
            this.Time = time;
            this.m_StartNow = startNow;
        }

        /// <summary>
        /// 结算到 now，返回增加的量；满了以后起始时间跟着 now 走
        /// </summary>
        public int Balance(int period, int step, int cap, long now)
        {
            // When the value is already full, the period is not positive, or the clock is unset
            // with startNow, timing restarts at now and nothing is added.
            if (this.Value >= cap || period <= 0 || (this.Time <= 0 && this.m_StartNow))
            {
                this.Time = now;
                return 0;
            }
            long times = (now - this.Time) / period;
            if (times <= 0)
            {
                return 0;
            }
            int add = (int)System.Math.Min(times * step, cap - this.Value);
            this.Value += add;
            // For example, with Value 2, cap 5, step 1, period 60, Time 100 and now 250: times is
            // 2, add is 2, Value becomes 4 and Time becomes 220, keeping the leftover 30 s.
            // Reaching the cap sets Time to now instead.
            this.Time = this.Value >= cap ? now : this.Time + times * period;
            return add;
        }
    }
}
