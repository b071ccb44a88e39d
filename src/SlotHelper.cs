/*
 * Provides slot helpers for placing units: finding the slots a castle level-up unlocks, and
 * building the slot record for a unit the role does not own.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上阵槽位
    /// </summary>
    public class SlotHelper : SingleComponent<SlotHelper>
    {
        /// <summary>
        /// 城堡从 beforeLevel 升到 level 时按等级解锁的槽位
        /// </summary>
        public List<UnitSlotConfig> GetLevelConfigs(int beforeLevel, int level)
        {
            // The level range excludes beforeLevel and includes level, so going from 3 to 5
            // unlocks the slots at 4 and 5 but not 3; the order follows GetSortConfigs.
            return UnitSlotConfigCategory.Instance.GetSortConfigs()
                    .Where(c => c.SlotUnlockType == SlotUnlockType.Level && c.SlotUnlockValue > beforeLevel && c.SlotUnlockValue <= level).ToList();
        }

        /// <summary>
        /// 不属于角色的单位上阵的槽位数据
        /// </summary>
        public DData BuildSlot(int slot, int unitId, int level, int quality)
        {
            return new DData { { "Slot", slot }, { "UnitId", unitId }, { "Level", level }, { "Quality", quality } };
        }
    }
}
