using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 队伍：上阵单位与槽位、委任技能；键为队伍编号（RoleTeamConfig 的 Id）
    /// </summary>
    public class TeamEns : DEntity
    {
        public int No => int.Parse(this.Index);

        /// <summary>
        /// 单位实例 id → 槽位 id
        /// </summary>
        public Dictionary<long, int> IID2Slot => this.GetObject<Dictionary<long, int>>("Slots");

        /// <summary>
        /// 委任技能 → 单位实例 id
        /// </summary>
        public Dictionary<int, long> IID2Appoint => this.GetObject<Dictionary<int, long>>("Appoint");

        public DData SkillAppoint { get => this.GetObject<DData>("SkillAppoint"); set => this.Set("SkillAppoint", value); }

        /// <summary>
        /// 跟随的队伍编号：大于 0 时出战用那支队伍
        /// </summary>
        public int LinkTeam { get => this.m_Data.QueryInt("LinkTeam"); set => this.Set("LinkTeam", value); }

        /// <summary>
        /// 出战的城堡形态
        /// </summary>
        public int Shape { get => this.m_Data.QueryInt("Shape"); set => this.Set("Shape", value); }

        /// <summary>
        /// 援军设置
        /// </summary>
        public DData Reinforcements => this.GetObject<DData>("Reinforcements");

        /// <summary>
        /// 队伍战力：上阵单位的战力之和
        /// </summary>
        public TeamPower TotalPower => new TeamPower { Power = this.IID2Slot.Keys.Sum(iid => this.Domain.GetUnit(iid)?.Power ?? 0) };
    }
}
