using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 悬赏板
    /// </summary>
    public class RewardBoardInfo : DEntity
    {
        /// <summary>
        /// 当前的悬赏任务
        /// </summary>
        public List<int> Tasks { get => this.m_Data.QueryIntList("Tasks"); set => this.Set("Tasks", value); }
    }
}
