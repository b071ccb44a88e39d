/*
 * Records one chosen option per gift slot in a flag table keyed by gift No and slot. Choices are
 * validated against the option groups named in each gift's Custom array, and a slot's bonus comes
 * from the chosen row. CheckSetCustom is the check to run before SetCustom, which validates
 * nothing itself; CheckFillCustom gates purchase and GetCustomBonus supplies each slot's reward.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 自选礼包：礼包 No 的第 slot 个自选位（1..Custom.Length）从第 Custom[slot-1] 组选项（主题第二张表的行）中选一项；
    /// 选齐了才能买，购买时各位给所选那行的第一项奖励
    /// </summary>
    public class ThemeCustomGift : Theme
    {
        public ThemeCustomGift(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// Slots per gift in the key no * 16 + slot, e.g. gift 3, slot 2 is key 50. Because slots
        /// 16 and up are rejected, one gift's keys never reach into the next gift's.
        /// </summary>
        private const int MaxSlot = 16;

        private static readonly ThemeFlag Customs = new ThemeFlag("Customs");

        public void SetCustom(int no, int slot, int choice) => Customs.Set(this, no * MaxSlot + slot, choice);

        private ThemeConfig GetChoice(int no, int slot, int choice)
        {
            int[] groups = this.GetConfig(no)?.Custom;
            // Null when the gift has no config or Custom array, when the slot is outside
            // 1..groups.Length, or when the slot reaches MaxSlot.
            if (groups == null || slot < 1 || slot > groups.Length || slot >= MaxSlot)
            {
                return null;
            }
            // Looks the choice up only inside the group for this slot, so an option from another
            // group returns null.
            return this.GetConfig().GetCategory2<ThemeConfigCategory>().GetConfig(choice, groups[slot - 1]);
        }

        /// <summary>
        /// list 为（自选位, 选项）对，每对都须是这个礼包的自选位与该位那组的选项
        /// </summary>
        public string CheckSetCustom(int no, List<int> list, Player player)
        {
            // The list must be nonempty and made of whole pairs. A malformed list or any invalid
            // pair returns the error key; null means every pair is valid.
            if (list == null || list.Count == 0 || list.Count % 2 != 0)
            {
                return "Data_Error";
            }
            for (int i = 0; i < list.Count; i += 2)
            {
                if (this.GetChoice(no, list[i], list[i + 1]) == null)
                {
                    return "Data_Error";
                }
            }
            return null;
        }

        /// <summary>
        /// 礼包的自选位都已选
        /// </summary>
        public bool CheckFillCustom(int no)
        {
            int[] groups = this.GetConfig(no)?.Custom;
            for (int slot = 1; groups != null && slot <= groups.Length; slot++)
            {
                // A stored 0 counts as unselected. A gift with no config or an empty Custom array
                // passes, since the loop never runs.
                if (Customs.Get(this, no * MaxSlot + slot) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null when the slot is invalid or when the stored choice is not found in its group.
        /// </summary>
        public BonusInfo GetCustomBonus(int no, int slot) => this.GetChoice(no, slot, Customs.Get(this, no * MaxSlot + slot))?.GetFirstBonus();
    }
}
