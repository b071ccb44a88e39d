/*
 * Describes team slots, each unlocked either by level or by a per-player flag. EndInit sorts all
 * slots by Id once after loading. GetSortConfigs and GetUnlockCount both read that cached list, so
 * they need EndInit to have run first.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上阵槽位：解锁方式（SlotUnlockType）与数值
    /// </summary>
    public class UnitSlotConfig : IConfig
    {
        public int Id { get; set; }

        public UnitType UnitType { get; set; }

        public int SlotUnlockType { get; set; }

        public int SlotUnlockValue { get; set; }

        public bool Reinforcements;
    }

    public class UnitSlotConfigCategory : ConfigCategory<UnitSlotConfigCategory, UnitSlotConfig>
    {
        private List<UnitSlotConfig> m_Sorted;

        protected override void EndInit()
        {
            // The cached list is built once, and this same list instance is handed out to callers.
            this.m_Sorted = this.Values.OrderBy(c => c.Id).ToList();
        }

        /// <summary>
        /// 按 Id 排好的全部槽位
        /// </summary>
        public List<UnitSlotConfig> GetSortConfigs() => this.m_Sorted;

        public bool IsReinforcements(int slot)
        {
            // When Get gives null, the slot does not count as reinforcements.
            return this.Get(slot)?.Reinforcements ?? false;
        }

        /// <summary>
        /// 堡垒 level 级时已开的槽位数：按等级开放且已到等级的，加上角色已解锁的其他槽位
        /// </summary>
        public int GetUnlockCount(int level, Player player)
        {
            int count = 0;
            foreach (UnitSlotConfig config in this.m_Sorted)
            {
                // Level slots open once SlotUnlockValue is at most level; any other slot opens
                // when its Id is set in the player's SlotUnlocks. For example, level slots at 1, 5
                // and 10, level 6 and one unlocked other slot give a count of 3.
                if (config.SlotUnlockType == ETModel.SlotUnlockType.Level ? config.SlotUnlockValue <= level : PlayerProfile.SlotUnlocks.Check(player.Profile, config.Id))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
