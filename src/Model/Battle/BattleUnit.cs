using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 战斗中的单位表：存活与阵亡
    /// </summary>
    public class BattleUnit
    {
        public readonly Dictionary<long, SubUnit> Units = new Dictionary<long, SubUnit>();

        public readonly List<SubUnit> Alives = new List<SubUnit>();

        public readonly List<SubUnit> Dies = new List<SubUnit>();

        public void Add(SubUnit unit)
        {
            this.Units[unit.Id] = unit;
            this.RefreshDieUnits();
        }

        /// <summary>
        /// 按单位状态重排存活与阵亡列表（按加入顺序）
        /// </summary>
        public void RefreshDieUnits()
        {
            this.Alives.Clear();
            this.Dies.Clear();
            foreach (SubUnit unit in this.Units.Values)
            {
                (unit.IsDie ? this.Dies : this.Alives).Add(unit);
            }
        }
    }
}
