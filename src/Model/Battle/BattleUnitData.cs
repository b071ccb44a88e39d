/*
 * Unit data built from a team slot. Awake stores the slot DData before calling the base Awake, and
 * the holy-item refresh later reads HolyItemLv from it. Buff values are summed from the buffs
 * currently on the unit, not from stored data.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上阵单位的数据：来自队伍的槽位数据（等级、品质、觉醒、圣物等级...），Buff 数值取自身上的 Buff
    /// </summary>
    public class BattleUnitData : UnitData
    {
        private DData m_SlotData;

        /// <summary>
        /// 槽位所在的排（不在排上为 0）
        /// </summary>
        public int RealFloor => this.TeamData?.GetFloor(this) ?? 0;

        public override void Awake(TeamData team, DData data)
        {
            this.m_SlotData = data;
            base.Awake(team, data);
        }

        /// <summary>
        /// 同类型 Buff 的数值之和
        /// </summary>
        public override Fix64 GetBuffValue(int type)
        {
            Fix64 value = Fix64.zero;
            // A unit with no buff component yet, or no unit at all, yields zero.
            if (this.SubUnit?.BuffComponent == null)
            {
                return value;
            }
            foreach (BuffData buff in this.SubUnit.BuffComponent.Buffs)
            {
                // Each matching buff adds its config Value rather than its own Value field. A
                // stacked buff is one list entry, so it counts once.
                if ((int)buff.Config.BuffType == type)
                {
                    value += buff.Config.Value;
                }
            }
            return value;
        }

        public override int GetBuffIntValue(int type)
        {
            // The Fix64 sum is converted through int_value.
            return this.GetBuffValue(type).int_value;
        }

        /// <summary>
        /// 圣物：槽位的 HolyItemLv，核心馆：队伍的 HolyItemResonanceLv
        /// </summary>
        protected override void OnRefreshHolyItemAttrAndSkill()
        {
            int level = this.m_SlotData?.QueryInt("HolyItemLv") ?? 0;
            // A slot level of zero skips both the attribute and the behaviour-skill refresh.
            if (level > 0)
            {
                this.RefreshHolyItemAttr(level);
                this.RefreshHolyItemBehaveSkill(level);
            }
            // The core level comes from the team data, independently of the slot level.
            int coreLevel = this.TeamData?.Data?.QueryInt("HolyItemResonanceLv") ?? 0;
            if (coreLevel > 0)
            {
                this.RefreshHolyItemCoreAttr(coreLevel);
            }
        }
    }
}
