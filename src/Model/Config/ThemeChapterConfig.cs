using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题活动的关卡（一个主题一张表）：第 No 关属于第 Chapter 章，PvpId 大于 0 时为 PVP 关；
    /// Repeat 的关通关后可重打；Delay 为本章在主题开始多少秒后开放；Items 为奖励（物品 id 与数量成对，第一对为掉落）
    /// </summary>
    public class ThemeChapterConfig : IConfig
    {
        public int Id { get; set; }

        public int No { get; set; }

        public int Chapter { get; set; }

        public int PvpId { get; set; }

        public bool Repeat { get; set; }

        public int Delay { get; set; }

        public int[] Items { get; set; }

        private ThemeChapterConfig m_Next;

        public ThemeChapterConfig GetNext() => this.m_Next;

        public void SetNext(ThemeChapterConfig next) => this.m_Next = next;

        public List<BonusInfo> GetBonusInfos()
        {
            List<BonusInfo> infos = new List<BonusInfo>();
            for (int i = 0; this.Items != null && i + 1 < this.Items.Length; i += 2)
            {
                infos.Add(BonusInfo.Build(this.Items[i], this.Items[i + 1]));
            }
            return infos;
        }

        public BonusInfo GetFirstBonus() => this.Items?.Length >= 2 ? BonusInfo.Build(this.Items[0], this.Items[1]) : null;
    }

    public class ThemeChapterConfigCategory : ACategory<ThemeChapterConfig>
    {
        private readonly List<ThemeChapterConfig> m_Order = new List<ThemeChapterConfig>();

        protected override void EndInit()
        {
            this.m_Order.Clear();
            this.m_Order.AddRange(this.Values.OrderBy(c => c.No));
            for (int i = 0; i < this.m_Order.Count; i++)
            {
                this.m_Order[i].SetNext(i + 1 < this.m_Order.Count ? this.m_Order[i + 1] : null);
            }
        }

        public ThemeChapterConfig GetConfig(int no) => this.m_Order.FirstOrDefault(c => c.No == no);

        /// <summary>
        /// 进度 progValue 之后的第一关
        /// </summary>
        public ThemeChapterConfig GetNextConfig(int progValue) => this.m_Order.FirstOrDefault(c => c.No > progValue);

        /// <summary>
        /// 第 chapter 章在主题开始后多少秒开放
        /// </summary>
        public int GetUnlockDelay(int chapter) => this.m_Order.Where(c => c.Chapter == chapter).Select(c => c.Delay).DefaultIfEmpty(0).Min();
    }
}
