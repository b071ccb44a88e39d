using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上阵槽位
    /// </summary>
    public class UnitSlotConfig : IConfig
    {
        public int Id { get; set; }
        public bool Reinforcements;

        /// <summary>
        /// 放哪类单位，怎么解锁（城堡等级、功能解锁、前一槽位）
        /// </summary>
        public UnitType UnitType;
        public SlotUnlockType SlotUnlockType;
        public int SlotUnlockValue;
    }

    public class UnitSlotConfigCategory : ConfigCategory<UnitSlotConfigCategory, UnitSlotConfig>
    {
        public bool IsReinforcements(int slot)
        {
            return this.Get(slot)?.Reinforcements ?? false;
        }

        public List<UnitSlotConfig> GetSortConfigs() => this.Values.OrderBy(c => c.Id).ToList();

        /// <summary>
        /// 城堡等级 level 时按等级解锁的槽位数
        /// </summary>
        public int GetUnlockCount(int level, Player player)
        {
            return this.Values.Count(c => c.SlotUnlockType == SlotUnlockType.Level && c.SlotUnlockValue <= level);
        }
    }
}
