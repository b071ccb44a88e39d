/*
 * Stores a role's maze progress in the entity's data: relics gained, the quality of each equipment
 * slot, the holy item level and per-unit state keyed by instance id.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 迷宫
    /// </summary>
    public class MazeInfo : DEntity
    {
        /// <summary>
        /// 已获得的遗物
        /// </summary>
        public List<int> Remains { get => this.m_Data.QueryIntList("Remains"); set => this.Set("Remains", value); }

        /// <summary>
        /// 各装备位的品质
        /// </summary>
        public List<int> EquipQulity { get => this.m_Data.QueryIntList("EquipQulity"); set => this.Set("EquipQulity", value); }

        /// <summary>
        /// Maze holy item level, stored under "HolyItemLv".
        /// </summary>
        public int HolyItemLv { get => this.m_Data.QueryInt("HolyItemLv"); set => this.Set("HolyItemLv", value); }

        /// <summary>
        /// 单位状态：{iid: {...}}
        /// </summary>
        public DData UnitData { get => this.m_Data.QueryData("UnitData"); set => this.Set("UnitData", value); }
    }
}
