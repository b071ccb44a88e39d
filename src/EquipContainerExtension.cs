/*
 * Takes a count off a stacked equipment entry, drops the entry when it reaches zero, and logs the
 * change.
 */
using ETModel;

namespace ETHotfix
{
    public static class EquipContainerExtension
    {
        public static void CostEquip(this EquipContainer self, long iid, int count, string logFrom)
        {
            var equip = self.Get(iid);
            if (equip == null)
            {
                return;
            }

            // A missing entry or too small a stack makes the call return with no change and no
            // log.
            if (equip.Amount < count)
            {
                return;
            }

            equip.Amount -= count;
            var totalCount = equip.Amount;
            if (equip.Amount == 0)
            {
                self.Remove(equip.Index);
            }

            self.Domain.LogEquip(equip, totalCount, count, logFrom, LogActionType.Decrease);
        }
    }
}
