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
            return UnitSlotConfigCategory.Instance.GetSortConfigs()
                    .Where(c => c.SlotUnlockType == SlotUnlockType.Level && c.SlotUnlockValue > beforeLevel && c.SlotUnlockValue <= level).ToList();
        }

        /// <summary>
        /// 一个槽位的单位数据：槽位、单位 id、等级、品质
        /// </summary>
        public DData BuildSlot(int slot, int id, int lv, int quality)
        {
            return new DData { { "Slot", slot }, { "UnitId", id }, { "Level", lv }, { "Quality", quality } };
        }
    }
}
