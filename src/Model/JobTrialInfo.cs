using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 职业试炼
    /// </summary>
    public class JobTrialInfo : DEntity
    {
        /// <summary>
        /// 今日战斗次数
        /// </summary>
        public int BattleCount { get => this.m_Data.QueryInt("BattleCount"); set => this.Set("BattleCount", value); }

        /// <summary>
        /// 上次每日重置那天的开始时间
        /// </summary>
        public int RefreshTime { get => this.m_Data.QueryInt("RefreshTime"); set => this.Set("RefreshTime", value); }

        /// <summary>
        /// 出战单位
        /// </summary>
        public List<long> Team { get => this.m_Data.QueryLongList("Team"); set => this.Set("Team", value); }
    }
}
