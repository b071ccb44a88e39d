/*
 * Keeps a role's participation in this mode as keyed fields in the backing data, plus two lists of
 * claimed reward ids fetched through GetObject under "Daily" and "Rank". Claim checks use a linear
 * Contains on those lists. The setters append to a list and mark the entity dirty.
 * FirstUnRankReward scans ids upward to find the next unclaimed rank tier. Clear replaces the
 * whole data with an empty DData, which drops both reward lists along with every other field.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 神之陨落：参加的服务与赛季、区域服推来的积分与轮次、战斗与胜利场数、已领的每日与段位奖励
    /// </summary>
    public class GodFallInfo : DEntity
    {
        public int Service { get => this.m_Data.QueryInt("Service"); set => this.Set("Service", value); }

        /// <summary>
        /// 参加的赛季（主题开始时间）
        /// </summary>
        public int JoinTime { get => this.m_Data.QueryInt("JoinTime"); set => this.Set("JoinTime", value); }

        public int JoinState { get => this.m_Data.QueryInt("JoinState"); set => this.Set("JoinState", value); }

        public bool FakeJoin { get => this.m_Data.QueryBoolean("FakeJoin"); set => this.Set("FakeJoin", value); }

        public int Score { get => this.m_Data.QueryInt("Score"); set => this.Set("Score", value); }

        public int MaxScore { get => this.m_Data.QueryInt("MaxScore"); set => this.Set("MaxScore", value); }

        /// <summary>
        /// 积分的时间
        /// </summary>
        public int Time { get => this.m_Data.QueryInt("Time"); set => this.Set("Time", value); }

        public int LogState { get => this.m_Data.QueryInt("LogState"); set => this.Set("LogState", value); }

        /// <summary>
        /// 本阶段的战报（轮次*100+队伍 → 推送）
        /// </summary>
        public DData LogData { get => this.m_Data.QueryData("LogData"); set => this.Set("LogData", value); }

        public int NowRound { get => this.m_Data.QueryInt("NowRound"); set => this.Set("NowRound", value); }

        public int NowTeam { get => this.m_Data.QueryInt("NowTeam"); set => this.Set("NowTeam", value); }

        public int BattleCount { get => this.m_Data.QueryInt("BattleCount"); set => this.Set("BattleCount", value); }

        public int WinCount { get => this.m_Data.QueryInt("WinCount"); set => this.Set("WinCount", value); }

        /// <summary>
        /// Both lists are fetched again through GetObject on every access rather than held in a
        /// field.
        /// </summary>
        private List<int> DailyRewards => this.GetObject<List<int>>("Daily");

        private List<int> RankRewards => this.GetObject<List<int>>("Rank");

        public void Clear()
        {
            // Importing a fresh DData resets every key at once, not just the counters.
            this.Import(new DData());
            this.SetDirty();
        }

        public bool IsDailyReward(int id) => this.DailyRewards.Contains(id);

        public void SetDailyReward(int id)
        {
            // Add does not check for duplicates, so claiming an id twice stores it twice;
            // IsDailyReward still answers true either way.
            this.DailyRewards.Add(id);
            this.SetDirty();
        }

        public bool IsRankReward(int id) => this.RankRewards.Contains(id);

        public void SetRankReward(int id)
        {
            // Adding to the list GetObject returned is followed by SetDirty so the change is
            // flagged.
            this.RankRewards.Add(id);
            this.SetDirty();
        }

        /// <summary>
        /// 从 start 起第一个未领奖的段位（都领过时为 maxId + 1）
        /// </summary>
        public int FirstUnRankReward(int maxId, int start = 1)
        {
            // With claimed ids {1, 2, 4} and maxId 5, it returns 3; from start 4 it returns 5; if
            // start is above maxId, the loop is skipped and maxId + 1 comes back.
            for (int id = start; id <= maxId; id++)
            {
                if (!this.IsRankReward(id))
                {
                    return id;
                }
            }
            return maxId + 1;
        }
    }
}
