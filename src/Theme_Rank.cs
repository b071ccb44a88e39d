/*
 * Base class for ranked themes. Scores are inserted only while CheckRule holds (positive RankType
 * and theme open), under the theme id, and dated by the period start unless a date is given. At
 * settlement each record is mailed one reward tier from the theme's RankConfig table. CheckRule is
 * virtual, so the entry condition can be narrowed.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 有排行榜的主题活动：本期（以开始时间为榜单日期）开放中可上榜，子类型为活动 id；
    /// 结算时按名次发 RankConfig 表的奖励（第一个 Cond 不小于名次的档）
    /// </summary>
    public class Theme_Rank : Theme_Common, IThemeRankHandler
    {
        public string Name => this.Config.Name;

        public int RankType => this.Config.RankType;

        public bool Support => this.RankType > 0;

        /// <summary>
        /// 当前阶段：从 1 起，每 StepTime 一段
        /// </summary>
        public int Stage => this.Config.StepTime > 0 ? (DateMgr.Game.Now - this.StartTime) / this.Config.StepTime + 1 : 1;

        public long RankDate => this.StartTime;

        public virtual bool CheckRule() => this.Support && this.IsOpening();

        /// <summary>
        /// A rankDate of 0 stands for the current period and falls back to StartTime.
        /// </summary>
        public long GetRankDate(long rankDate) => rankDate != 0 ? rankDate : this.RankDate;

        public async ETTask TryInsertAsync(Role role, long score, long rankDate)
        {
            if (this.CheckRule())
            {
                await RankComponentSystem.TryInsertAsync(RankComponent.Instance, this.RankType, this.ID, role.Guid, score, this.GetRankDate(rankDate));
            }
        }

        public void DoRankBonus(List<RankRecord> list, long time, long date)
        {
            ThemeConfigCategory category = ThemeConfigCategory.Load<ThemeConfigCategory>(this.Config.RankConfig);
            // Without a reward table, the whole list goes without rewards after the error is
            // logged.
            if (category == null)
            {
                Log.Error($"{this.Name}/{this.ID}没有排行奖励表");
                return;
            }
            foreach (RankRecord record in list)
            {
                // Tiers are tried in the order the category yields them, and the first with Rank
                // <= Cond wins, so they must run in ascending Cond. With Conds 1, 3 and 10, rank 2
                // gets the second tier, and a rank above every Cond gets nothing.
                foreach (ThemeConfig config in category.GetConfigs().Values)
                {
                    if (record.Rank <= config.Cond)
                    {
                        Mail.Personal.Create(this.Name, Mail.Localize("Theme_Rank_Bonus"))
                            .SetAttach(BonusInfo.Export(config.Items), this.Name).Post(record.Guid);
                        break;
                    }
                }
            }
        }
    }
}
