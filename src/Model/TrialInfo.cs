/*
 * Persists the state of a trial valley run. It holds per-unit data for the player's side,
 * equipment qualities and level, the holy item level, and the remains gained along with their win
 * data. Each property reads or writes one key of the entity's data.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 试炼山谷
    /// </summary>
    public class TrialInfo : DEntity
    {
        /// <summary>
        /// 己方单位状态：{iid: {HpP, SkillP, HolyP}}
        /// </summary>
        public DData PlayerData { get => this.m_Data.QueryData("PlayerData"); set => this.Set("PlayerData", value); }

        /// <summary>
        /// 各装备位的品质
        /// </summary>
        public List<int> EquipQulity { get => this.m_Data.QueryIntList("EquipQulity"); set => this.Set("EquipQulity", value); }

        public int EquipLevel { get => this.m_Data.QueryInt("EquipLevel"); set => this.Set("EquipLevel", value); }

        public int HolyItemLv { get => this.m_Data.QueryInt("HolyItemLv"); set => this.Set("HolyItemLv", value); }

        /// <summary>
        /// 已获得的遗物
        /// </summary>
        public List<int> Remains { get => this.m_Data.QueryIntList("Remains"); set => this.Set("Remains", value); }

        /// <summary>
        /// 遗物的胜利数据
        /// </summary>
        public DData RemainsWinData { get => this.m_Data.QueryData("RemainsWinData"); set => this.Set("RemainsWinData", value); }
    }
}
