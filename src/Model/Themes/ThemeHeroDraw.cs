/*
 * Keeps the draw counters in the theme data. The daily count is stamped with the day it was
 * written, so it resets on a new day with no separate reset step. GetLeftDrawTimes combines the
 * daily allowance with the event and privilege pools, and GetVipBonusDrawTimes reads the privilege
 * size from tier 0.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄限时召唤：ProgValue/ProgValue2 为召唤保底计数；钻石召唤先用每日 20 次，再用活动剩余次数，再用特权次数
    /// </summary>
    public class ThemeHeroDraw : Theme
    {
        public ThemeHeroDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// 免费单抽已用
        /// </summary>
        public bool FreeDraw { get => this.m_Data.QueryBoolean("FreeDraw"); set => this.Set("FreeDraw", value); }

        /// <summary>
        /// 当日用钻石召唤的次数（跨天归零）
        /// </summary>
        public int DailyDrawTimes
        {
            // A stored day other than today's start reads as 0, so the first draw of a new day
            // sees an unused allowance.
            get => this.m_Data.QueryInt("DailyDrawDay") == DateMgr.Game.GetDayStartTime() ? this.m_Data.QueryInt("DailyDrawTimes") : 0;
            set
            {
                // Writing always restamps the day, so setting the count also moves it to today.
                this.Set("DailyDrawDay", DateMgr.Game.GetDayStartTime());
                this.Set("DailyDrawTimes", value);
            }
        }

        /// <summary>
        /// 活动剩余的钻石召唤次数
        /// </summary>
        public int LeftDrawTimes { get => this.m_Data.QueryInt("LeftDrawTimes"); set => this.Set("LeftDrawTimes", value); }

        /// <summary>
        /// 特权给的钻石召唤次数
        /// </summary>
        public int VipDrawTimes { get => this.m_Data.QueryInt("VipDrawTimes"); set => this.Set("VipDrawTimes", value); }

        /// <summary>
        /// 上次抽中心愿英雄时距再上次的抽数
        /// </summary>
        public int LastHeroGuardTimes { get => this.m_Data.QueryInt("LastHeroGuardTimes"); set => this.Set("LastHeroGuardTimes", value); }

        /// <summary>
        /// 距上次出十连保底项的抽数
        /// </summary>
        public int TenGuardProp { get => this.m_Data.QueryInt("TenGuardProp"); set => this.Set("TenGuardProp", value); }

        /// <summary>
        /// 还能用钻石召唤的次数
        /// </summary>
        public int GetLeftDrawTimes()
        {
            // E.g. 12 used today, 3 left and 5 privilege give 8 + 3 + 5 = 16. Past 20 today, the
            // daily part stays 0 rather than going negative.
            return System.Math.Max(0, 20 - this.DailyDrawTimes) + this.LeftDrawTimes + this.VipDrawTimes;
        }

        /// <summary>
        /// 购买特权（0 档礼包，Cond 为次数）多给的钻石召唤次数
        /// </summary>
        public int GetVipBonusDrawTimes()
        {
            // 0 when tier 0 is not configured.
            return this.GetConfig(0)?.Cond ?? 0;
        }
    }
}
