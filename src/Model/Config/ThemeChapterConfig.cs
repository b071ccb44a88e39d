/*
 * Chapter rows of a theme table are linked in order, so each stage can reach the next one. EndInit
 * runs the base grouping first, then chains the group-0 rows.
 */
using System;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题活动的关卡表（ThemeChapterConfig_xxx）：第 No 关属于第 Chapter 章，PvpId 大于 0 时为 PVP 关；
    /// Repeat 的关通关后可重打；Delay 为本章在主题开始多少秒后开放；奖励的第一项为掉落
    /// </summary>
    public class ThemeChapterConfig : ThemeConfig
    {
        public int Chapter { get; set; }

        public int PvpId { get; set; }

        public bool Repeat { get; set; }

        public int Delay { get; set; }

        private ThemeChapterConfig m_Next;

        public ThemeChapterConfig GetNext() => this.m_Next;

        public void SetNext(ThemeChapterConfig next) => this.m_Next = next;
    }

    public class ThemeChapterConfigCategory : ThemeConfigCategory
    {
        protected override Type RowType => typeof(ThemeChapterConfig);

        protected override void EndInit()
        {
            // base.EndInit must run first, because GetConfigs reads the groups it builds.
            base.EndInit();
            ThemeChapterConfig last = null;
            // Walking backwards lets each row point at the row after it: for Nos 1, 2, 3 the links
            // are 1→2, 2→3 and 3→null; rows outside group 0 keep a null link.
            foreach (ThemeChapterConfig config in this.GetConfigs().Values.Cast<ThemeChapterConfig>().Reverse())
            {
                config.SetNext(last);
                last = config;
            }
        }

        /// <summary>
        /// Returns null when group 0 has no row with that No.
        /// </summary>
        public new ThemeChapterConfig GetConfig(int no) => base.GetConfig(no) as ThemeChapterConfig;

        /// <summary>
        /// 进度 progValue 之后的第一关
        /// </summary>
        public ThemeChapterConfig GetNextConfig(int progValue) => this.GetConfigs().Values.Cast<ThemeChapterConfig>().FirstOrDefault(c => c.No > progValue);

        /// <summary>
        /// 第 chapter 章在主题开始后多少秒开放
        /// </summary>
        public int GetUnlockDelay(int chapter) => this.Values.Cast<ThemeChapterConfig>().Where(c => c.Chapter == chapter).Select(c => c.Delay).DefaultIfEmpty(0).Min();
    }
}
