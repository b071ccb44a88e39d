/*
 * Keeps every unit of a battle by id, plus lists of living and dead units derived from each unit's
 * IsDie. RefreshDieUnits rebuilds those lists, and Add calls it, but after a death or revive the
 * lists match only once it runs again. The class also answers target-site queries and reports
 * remaining mutiny time from the end times in MutinyEnds.
 */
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

        /// <summary>
        /// 被策反单位的策反结束时间（毫秒）
        /// </summary>
        public readonly Dictionary<long, long> MutinyEnds = new Dictionary<long, long>();

        public long GetMutinyTime(long id)
        {
            // Returns the remaining ms, clamped at 0; for example, an end of 5000 at 4200 ms gives
            // 800. An id missing from either table gives 0.
            return this.Units.TryGetValue(id, out SubUnit unit) && this.MutinyEnds.TryGetValue(id, out long end) ? System.Math.Max(0, end - unit.BattleField.FrameTimer.FixedMSTime) : 0;
        }

        public void ChangeSite(SubUnit unit, int site)
        {
            unit.UnitData.Site = site;
        }

        /// <summary>
        /// 阵营中满足目标层的单位
        /// </summary>
        public ETModel.LongArray GetUnitBySkillSite(BattleCamp camp, SkillSite site, SubUnit unit, bool selectDie)
        {
            // Capacity is sized for every unit, which is the most that can match.
            ETModel.LongArray array = ETModel.LongArray.Create(this.Units.Count);
            // With selectDie, all units, living or dead, are searched and the CanSelect test is
            // skipped; otherwise only Alives is searched.
            foreach (SubUnit target in selectDie ? (IEnumerable<SubUnit>)this.Units.Values : this.Alives)
            {
                if ((target.CanSelect || selectDie) && target.UnitData.BattleCamp == camp && ETModel.SingleComponent<SkillHelper>.Instance.IsSatisfySite(unit, site, target))
                {
                    array.Add(target.Id);
                }
            }
            return array;
        }

        public void Add(SubUnit unit)
        {
            this.Units[unit.Id] = unit;
            // Re-adding an id replaces the old entry, and both lists are rebuilt.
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
