/*
 * Gives time in Unix seconds, with a per-instance Offset added only to Now. Day and hour
 * boundaries and text formatting shift by App.Options.Settings.TimeZone hours, which is read on
 * each call. Local and Game are separate instances, so changing Game.Offset leaves Local
 * untouched.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 时间（秒）：Local 为本机时间，Game 为游戏时间（可被 GM 偏移）
    /// </summary>
    public class DateMgr
    {
        public static readonly DateMgr Local = new DateMgr();

        public static readonly DateMgr Game = new DateMgr();

        public int SecondADay => 24 * 60 * 60;

        public int Hour => 60 * 60;

        /// <summary>
        /// 相对本机时间的偏移（秒）
        /// </summary>
        public int Offset { get; set; }

        private int ZoneSeconds => App.Options.Settings.TimeZone * this.Hour;

        public int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + this.Offset;

        public int GetDayStartTime()
        {
            return this.GetDayStartTime(this.Now);
        }

        public int GetDayStartTime(long time)
        {
            long local = time + this.ZoneSeconds;
            // With TimeZone 8 (28800 s) and time 0, local is 28800, the remainder is 28800, and
            // the result is 28800 − 28800 − 28800 = −28800, which is local midnight. The double
            // modulo keeps the remainder non-negative for times before the epoch.
            return (int)(local - (local % this.SecondADay + this.SecondADay) % this.SecondADay - this.ZoneSeconds);
        }

        public int GetHourOfDay()
        {
            return (this.Now - this.GetDayStartTime()) / this.Hour;
        }

        /// <summary>
        /// 星期几：周一为 1，周日为 7
        /// </summary>
        public int GetDayOfWeek()
        {
            DayOfWeek day = DateTimeOffset.FromUnixTimeSeconds(this.Now + this.ZoneSeconds).DayOfWeek;
            return day == DayOfWeek.Sunday ? 7 : (int)day;
        }

        public string GetTimeDesc(long time, string format = "yyyy-MM-dd HH:mm:ss")
        {
            return DateTimeOffset.FromUnixTimeSeconds(time).ToOffset(TimeSpan.FromSeconds(this.ZoneSeconds)).ToString(format);
        }
    }
}
