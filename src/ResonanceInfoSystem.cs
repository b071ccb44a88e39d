/*
 * Manages a role's resonance state: a list of slots holding unit instance ids (0 for empty), plus
 * a shared level, shared equipment and a shared holy item level. Each shared value is the minimum
 * taken across GetTopUnits, which are the highest-level developable units not placed in a slot.
 * When fewer than ResonanceTopCount such units exist, the value is 0 or absent. The Refresh
 * methods write that value into ResonanceInfo and then push it to each slotted unit. They must be
 * rerun whenever the top units' levels, equipment or holy items change.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 共鸣：槽位、共享等级、共享装备与圣物
    /// </summary>
    public static class ResonanceInfoSystem
    {
        public static int GetUnitSlotCount(this ResonanceInfo self) => self.Units.Count;

        /// <summary>
        /// Slots beyond the end of the list read as empty (0) instead of throwing.
        /// </summary>
        public static long GetUnit(this ResonanceInfo self, int slot) => slot < self.Units.Count ? self.Units[slot] : 0;

        public static void SetUnitSlot(this ResonanceInfo self, int slot, long iid)
        {
            // Grows the list first so the index write below stays inside it.
            self.SetUnitSlotFlag(slot);
            self.Units[slot] = iid;
            self.SetDirty();
        }

        /// <summary>
        /// 开放槽位 slot
        /// </summary>
        public static void SetUnitSlotFlag(this ResonanceInfo self, int slot)
        {
            // Pads with empty 0 entries up to and including slot. For example, with 2 slots, slot
            // 4 adds zeros at 2, 3 and 4. A slot that is already open leaves the list unchanged.
            while (self.Units.Count <= slot)
            {
                self.Units.Add(0);
            }
            self.SetDirty();
        }

        public static void SetSlotCool(this ResonanceInfo self, int type, int slot, int time)
        {
            // Cooldowns are keyed by type and slot joined with an underscore; for example, type 2
            // and slot 1 give the key 2_1.
            self.Cools.SetInt($"{type}_{slot}", time);
            self.SetDirty();
        }

        /// <summary>
        /// Non-positive ids are rejected first, since empty slots hold 0 and would otherwise match.
        /// </summary>
        public static bool CheckResonanceUnit(this ResonanceInfo self, long iid) => iid > 0 && self.Units.Contains(iid);

        public static bool UnitInResonance(this ResonanceInfo self, long iid) => self.CheckResonanceUnit(iid);

        /// <summary>
        /// 共鸣槽位上有这种英雄：它用共鸣的圣物等级
        /// </summary>
        public static bool CheckHolyItem(this ResonanceInfo self, int unitId)
        {
            // Matches by unit config id, not instance id. Slot entries whose unit doesn't resolve
            // are skipped through the null-conditional.
            return self.Units.Any(iid => iid > 0 && self.Domain.GetUnit(iid)?.UnitId == unitId);
        }

        public static bool CheckResonanceHolyItem(this ResonanceInfo self, int unitId) => self.CheckHolyItem(unitId);

        public static int GetHolyLevel(this ResonanceInfo self) => self.HolyLevel;

        public static void UnlockResonanceMax(this ResonanceInfo self)
        {
            self.Max = true;
        }

        /// <summary>
        /// 突破前共享等级有上限，突破后不限
        /// </summary>
        public static void RefreshLevelLimit(this ResonanceInfo self)
        {
            // A limit of 0 means unlimited, which is how RefreshResonateLevel reads it.
            self.LevelLimit = self.Max ? 0 : GlobalConstant.ResonanceLevelLimit;
            // Refreshes with notify so slotted units recompute their attributes under the new cap.
            self.Domain.RefreshResonateLevel(true);
        }

        /// <summary>
        /// 共享等级：最强几名（不在共鸣槽位的）英雄中最低的等级，写给槽位上的单位
        /// </summary>
        public static void RefreshResonateLevel(this Role self, bool notify)
        {
            ResonanceInfo info = self.ResonanceInfo;
            List<UnitEns> tops = info.GetTopUnits();
            // Example: top units at levels 120, 95 and 110 give 95. With fewer top units than
            // ResonanceTopCount, the shared level is 0.
            int level = tops.Count < GlobalConstant.ResonanceTopCount ? 0 : tops.Min(u => u.Level);
            if (info.LevelLimit > 0 && level > info.LevelLimit)
            {
                level = info.LevelLimit;
            }
            info.UnitLevel = level;
            foreach (long iid in info.Units)
            {
                // Slot entries that resolve to no unit are skipped by the null check below.
                UnitEns unit = self.GetUnit(iid);
                if (unit != null)
                {
                    unit.ResonateLevel = level;
                    if (notify)
                    {
                        unit.RefreshUnitAttr();
                    }
                }
            }
        }

        /// <summary>
        /// 各部位的共享装备：最强英雄们该部位装备里最弱的一件（有人没穿则没有）
        /// </summary>
        public static void RefreshEquipResonance(this ResonanceInfo self)
        {
            List<UnitEns> tops = self.GetTopUnits();
            // Cleared first so an equipment type that no longer qualifies loses its old shared
            // piece.
            self.Equips.Clear();
            foreach (EquipType type in GlobalConstant.EquipTypes)
            {
                List<HeroEquipEns> equips = tops.Select(u => self.Domain.HeroEquips.Get(u.GetEquip(type))).ToList();
                // A type is shared only when enough top units exist and every one of them wears a
                // piece of that type.
                if (tops.Count < GlobalConstant.ResonanceTopCount || equips.Any(e => e == null))
                {
                    continue;
                }
                // Weakest means the lowest quality rank, then the lowest level among pieces of
                // equal quality. Star, Awake and SLevel don't affect the choice, but they are
                // copied from the chosen piece.
                HeroEquipEns weakest = equips.OrderBy(e => QualityExtension.GetQualityNo(e.GetQuality())).ThenBy(e => e.Level).First();
                self.Equips.SetData(type.ToString(), new DData("ClassId", weakest.ClassId, "Quality", weakest.GetQuality(), "Level", weakest.Level,
                    "Star", weakest.Star, "Awake", weakest.Awake, "SLevel", weakest.SLevel));
            }
            self.SetDirty();
            foreach (long iid in self.Units)
            {
                self.Domain.GetUnit(iid)?.RefreshAllEquips();
            }
        }

        public static ResonanceEquipInfo GetEquipInfo(this ResonanceInfo self, EquipType type)
        {
            // A type with no shared entry yields a ResonanceEquipInfo whose fields are all 0.
            DData data = self.Equips.QueryData(type.ToString()) ?? new DData();
            return new ResonanceEquipInfo
            {
                ClassId = data.QueryInt("ClassId"), Quality = data.QueryInt("Quality"), Level = data.QueryInt("Level"),
                Star = data.QueryInt("Star"), Awake = data.QueryInt("Awake"), SLevel = data.QueryInt("SLevel"),
            };
        }

        /// <summary>
        /// 共享装备所属的套装组
        /// </summary>
        public static int GetEquipGroup(this ResonanceInfo self, EquipType type, long unitIID)
        {
            return EquipGroupSkillConfigCategory.Instance.GetGroup(self.GetEquipInfo(type).ClassId);
        }

        /// <summary>
        /// 共享圣物等级：最强英雄们圣物等级中最低的
        /// </summary>
        public static void RefreshHolyResonance(this ResonanceInfo self)
        {
            List<UnitEns> tops = self.GetTopUnits();
            // A top unit with no holy item counts as level 0, which pulls the shared level down to
            // 0.
            self.HolyLevel = tops.Count < GlobalConstant.ResonanceTopCount ? 0 : tops.Min(u => self.Domain.HolyItems.Get(u.UnitId)?.Level ?? 0);
            foreach (long iid in self.Units)
            {
                self.Domain.GetUnit(iid)?.RefreshHoly();
            }
        }

        /// <summary>
        /// 不在共鸣槽位、等级最高的几名英雄
        /// </summary>
        private static List<UnitEns> GetTopUnits(this ResonanceInfo self)
        {
            // Units already in a slot are excluded so they can't feed their own shared values.
            return self.Domain.UnitContainer.Values.Where(u => u.CanDevelop() && !self.CheckResonanceUnit(u.IID))
                    .OrderByDescending(u => u.Level).Take(GlobalConstant.ResonanceTopCount).ToList();
        }
    }
}
