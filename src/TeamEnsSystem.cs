/*
 * Manages one team's placements. IID2Slot maps unit IID to slot, IID2Appoint maps an appointed
 * skill to the unit providing it, and SkillAppoint holds skill entries by string key. Units are
 * resolved through the owning role (Domain), and ids that no longer resolve are skipped when
 * counting or exporting. Each change marks the team dirty, and lineup changes notify
 * PowerModifiableValue.s_ChangeAction. ExportInfos turns the placement into battle data whose
 * Power is summed by GetTempTeamPower.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 队伍的上阵、下阵与导出
    /// </summary>
    public static class TeamEnsSystem
    {
        public static bool HasUnit(this TeamEns self, long iid)
        {
            // IIDs of 0 or below are never members.
            return iid > 0 && self.IID2Slot.ContainsKey(iid);
        }

        /// <summary>
        /// 上阵的英雄数
        /// </summary>
        public static int GetHerosCount(this TeamEns self)
        {
            // Units missing from the role are not counted.
            return self.IID2Slot.Keys.Count(iid => self.Domain?.GetUnit(iid)?.IsHero() == true);
        }

        /// <summary>
        /// 上阵的守卫数（单位类型为 Guard）
        /// </summary>
        public static int GetGuardCount(this TeamEns self)
        {
            return self.IID2Slot.Keys.Count(iid => self.Domain?.GetUnit(iid)?.Config()?.UnitType == UnitType.Guard);
        }

        public static List<long> GetUnitIds(this TeamEns self)
        {
            return self.IID2Slot.Keys.ToList();
        }

        public static UnitEns GetUnitByUnitId(this TeamEns self, int unitId)
        {
            // This returns the first match in map order, or null when there is none.
            return self.IID2Slot.Keys.Select(iid => self.Domain.GetUnit(iid)).FirstOrDefault(u => u != null && u.UnitId == unitId);
        }

        /// <summary>
        /// 队伍里该配置 id 的单位所在槽位，没有为 0
        /// </summary>
        public static int GetSlotByUnitId(this TeamEns self, int unitId)
        {
            UnitEns unit = self.GetUnitByUnitId(unitId);
            // Slot 0 also stands for "not found".
            return unit == null ? 0 : self.IID2Slot[unit.IID];
        }

        /// <summary>
        /// 单位上到槽位：槽位上原有的单位下阵，单位原来的槽位空出
        /// </summary>
        public static void UnitUp(this TeamEns self, int slot, UnitEns unit)
        {
            // The keys are snapshotted into a list first because the map is modified inside the
            // loop; any unit already in the target slot is removed.
            foreach (long iid in self.IID2Slot.Where(p => p.Value == slot).Select(p => p.Key).ToList())
            {
                self.IID2Slot.Remove(iid);
            }
            // Assigning by IID moves the unit if it was already placed elsewhere, so its old slot
            // empties.
            self.IID2Slot[unit.IID] = slot;
            self.SetDirty();
            self.ChainUnitPower(unit.IID);
        }

        /// <summary>
        /// 单位下阵，连同它的委任技能
        /// </summary>
        public static void UnitDown(this TeamEns self, UnitEns unit)
        {
            self.IID2Slot.Remove(unit.IID);
            // Every appointed skill that points at this unit is removed from both IID2Appoint and
            // SkillAppoint.
            foreach (int skill in self.IID2Appoint.Where(p => p.Value == unit.IID).Select(p => p.Key).ToList())
            {
                self.IID2Appoint.Remove(skill);
                self.SkillAppoint.Remove(skill.ToString());
            }
            self.SetDirty();
        }

        /// <summary>
        /// 一键布阵：按 槽位 → 单位 重排整支队伍（0 为空槽）；同组（RoleTeamConfig.Group）还没有的队伍照主队伍建立
        /// </summary>
        public static void QuickTeam(this TeamEns self, TeamType teamType, Dictionary<int, long> slots)
        {
            int group = RoleTeamConfigCategory.Instance.GetConfig(self.No)?.Group ?? 0;
            // Teams with no group config, or with group 0, skip this step. Missing teams of the
            // group are created with fromPve true, so they copy the main PvE team.
            foreach (RoleTeamConfig config in group > 0 ? RoleTeamConfigCategory.Instance.GetConfigs(group) : new List<RoleTeamConfig>())
            {
                if (!self.Domain.ExistTeam(config.Id))
                {
                    self.Domain.Teams.Create(config.Id);
                }
            }
            // The old placement is dropped entirely, and entries with IID 0 or with units the role
            // lacks are skipped.
            self.IID2Slot.Clear();
            foreach (KeyValuePair<int, long> pair in slots)
            {
                if (pair.Value > 0 && self.Domain.GetUnit(pair.Value) != null)
                {
                    // Entries are keyed by IID, so an IID listed under two slots keeps the slot
                    // enumerated last.
                    self.IID2Slot[pair.Value] = pair.Key;
                }
            }
            // Appointments whose unit is no longer placed are dropped from IID2Appoint.
            foreach (int skill in self.IID2Appoint.Where(p => !self.IID2Slot.ContainsKey(p.Value)).Select(p => p.Key).ToList())
            {
                self.IID2Appoint.Remove(skill);
            }
            self.SetDirty();
            // Power is announced unconditionally, because the whole lineup may have changed.
            PowerModifiableValue.s_ChangeAction?.Invoke(self.Domain);
        }

        /// <summary>
        /// 单位战力变了：单位在这支队伍里时，队伍战力也变了
        /// </summary>
        public static void ChainUnitPower(this TeamEns self, long unitIID)
        {
            if (self.HasUnit(unitIID))
            {
                PowerModifiableValue.s_ChangeAction?.Invoke(self.Domain);
            }
        }

        /// <summary>
        /// 出战数据：每个上阵单位的数据加上 IID、Slot 与圣物等级，按槽位排列，及队伍战力（各单位战力之和）
        /// </summary>
        public static DData ExportInfos(this TeamEns self)
        {
            List<DData> slotInfos = new List<DData>();
            // Entries are ordered by slot, so slot 1 is exported before slot 2 whatever the
            // insertion order.
            foreach (KeyValuePair<long, int> pair in self.IID2Slot.OrderBy(p => p.Value))
            {
                UnitEns unit = self.Domain.GetUnit(pair.Key);
                if (unit == null)
                {
                    continue;
                }
                DData info = unit.GetReadOnlyData().CopyData();
                info.SetLong("IID", unit.IID);
                info.SetInt("Slot", pair.Value);
                // Negative holy item levels are clamped to 0.
                info.SetInt("HolyItemLv", System.Math.Max(0, self.Domain.Player.GetHolyItemLevel(unit.UnitId)));
                slotInfos.Add(info);
            }
            DData team = new DData("TeamNo", self.No, "Shape", self.Shape, "SlotInfos", slotInfos, "SkillAppoint", self.SkillAppoint.CopyData());
            // Power is computed from the slot infos just built, summing each slot's Power; for
            // example, 100 + 250 gives 350.
            team.SetLong("Power", team.GetTempTeamPower());
            return team;
        }

        public static DData ExportReinforcementsSet(this TeamEns self)
        {
            return self.Reinforcements.CopyData();
        }
    }
}
