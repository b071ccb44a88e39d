/*
 * Stores trial tower progress for the all-unit and single-unit ladders, together with a daily
 * attempt counter.
 */
namespace ETModel
{
    /// <summary>
    /// 试炼塔
    /// </summary>
    public class TrialTowerInfo : DEntity
    {
        /// <summary>
        /// 全体塔层
        /// </summary>
        public int AllLevel { get => this.m_Data.QueryInt("AllLevel"); set => this.Set("AllLevel", value); }

        /// <summary>
        /// 单人塔层
        /// </summary>
        public int SingleLevel { get => this.m_Data.QueryInt("SingleLevel"); set => this.Set("SingleLevel", value); }

        /// <summary>
        /// 今天已挑战的次数，与它所属那天的开始时间
        /// </summary>
        public int DailyTimes { get => this.m_Data.QueryInt("DailyTimes"); set => this.Set("DailyTimes", value); }

        /// <summary>
        /// The start of the day that DailyTimes belongs to, as the comment above describes; it is
        /// stored as an int.
        /// </summary>
        public int DailyTime { get => this.m_Data.QueryInt("DailyTime"); set => this.Set("DailyTime", value); }
    }
}
