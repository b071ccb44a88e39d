/*
 * Holds a role's per-day counters in its DData, with each property keyed by its own name, so
 * changing a key string leaves saved values unread. Int getters return 0 for a missing key, and
 * setters go through Set, which marks the record dirty. DData getters give null when the entry is
 * absent; otherwise they give the stored bag itself, and in-place edits to it skip IsDirty.
 */
namespace ETModel
{
    /// <summary>
    /// 每日状态：跨天时整体清空（见 Role.Daily）
    /// </summary>
    public class DailyInfo : DEntity
    {
        /// <summary>
        /// 这份数据所属那天的开始时间
        /// </summary>
        public int Time { get => this.m_Data.QueryInt("Time"); set => this.Set("Time", value); }

        /// <summary>
        /// 那天是开服第几天
        /// </summary>
        public int ServerDay { get => this.m_Data.QueryInt("ServerDay"); set => this.Set("ServerDay", value); }

        /// <summary>
        /// 当日活跃度
        /// </summary>
        public int Active { get => this.m_Data.QueryInt("Active"); set => this.Set("Active", value); }

        public int RewardBoardRefreshTimes { get => this.m_Data.QueryInt("RewardBoardRefreshTimes"); set => this.Set("RewardBoardRefreshTimes", value); }

        /// <summary>
        /// 每日任务进度：{类型: 进度}
        /// </summary>
        public DData Tasks { get => this.m_Data.QueryData("Tasks"); set => this.Set("Tasks", value); }

        /// <summary>
        /// 当日发出的红包：{发出时间: 红包类型}
        /// </summary>
        public DData RedPacketDailyHistory { get => this.m_Data.QueryData("RedPacketDailyHistory"); set => this.Set("RedPacketDailyHistory", value); }

        /// <summary>
        /// 当日抢红包次数
        /// </summary>
        public int RedPacketDailyTimes { get => this.m_Data.QueryInt("RedPacketDailyTimes"); set => this.Set("RedPacketDailyTimes", value); }
    }
}
