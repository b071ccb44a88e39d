/*
 * Keeps a role's bag items and its three currencies: it reads amounts, adds, deducts and checks
 * whether a cost can be paid or a reward fits. Gold, diamond and unit exp are long values on
 * Profile, equipment is deducted through Equips, and everything else is an ItemEns in Items keyed
 * by its class id as a string. Every add or deduction ends in Write, which emits one "item" event
 * line with the change and the new total. CostItem and the Use helpers refuse and log an error
 * rather than go negative, so callers are expected to run CheckCost or CheckCostX first.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 背包道具与货币：数量、增加、扣除与检查
    /// </summary>
    public static class RoleItemSystem
    {
        /// <summary>
        /// 背包格数上限
        /// </summary>
        public const int BagSpace = 500;

        /// <summary>
        /// 不占背包格的道具类型
        /// </summary>
        private const ItemType NotInBag = ItemType.Gold | ItemType.Diamond | ItemType.UnitExp | ItemType.Exp | ItemType.Unit | ItemType.Equip;

        /// <summary>
        /// Currency ids are recognised by casting classId to CurrencyType; any other id is looked
        /// up in Items and counts as 0 when absent. Currencies are clamped to int, so a balance of
        /// 3,000,000,000 gold reads as int.MaxValue.
        /// </summary>
        public static int GetItemNum(this Role self, int classId)
        {
            switch ((CurrencyType)classId)
            {
                case CurrencyType.Gold: return ToInt(self.Profile.Gold);
                case CurrencyType.Diamond: return ToInt(self.Profile.Diamond);
                case CurrencyType.UnitExp: return ToInt(self.Profile.UnitExp);
            }
            return self.Items.Get(classId)?.Amount ?? 0;
        }

        /// <summary>
        /// Items is keyed by class id, not by instance id, so finding an item by IID takes a linear
        /// scan; the result is null when nothing matches.
        /// </summary>
        public static ItemEns GetItem(this Role self, long iid)
        {
            foreach (ItemEns item in self.Items.Values)
            {
                if (item.IID == iid)
                {
                    return item;
                }
            }
            return null;
        }

        public static int GetItemNumByIID(this Role self, long iid)
        {
            return self.GetItem(iid)?.Amount ?? 0;
        }

        /// <summary>
        /// 背包已用格数
        /// </summary>
        public static int GetUsedSpace(this Role self)
        {
            return self.Items.Count;
        }

        /// <summary>
        /// 放进背包（同一道具叠放）
        /// </summary>
        public static void AddItem(this Role self, int classId, int amount, string logFrom)
        {
            // Zero or negative amounts are ignored, so this method cannot be used to deduct.
            if (amount <= 0)
            {
                return;
            }
            // There is one ItemEns per class id: the first gain creates it under the class id
            // string with a fresh IID, and later gains stack onto it. Example: adding 3 and then 2
            // of class 1001 leaves one entry with Amount 5.
            ItemEns item = self.Items.Get(classId) ?? (ItemEns)self.Items.New(classId.ToString(), new DData("IID", IdGenerater.GenerateId(), "ClassId", classId));
            item.Amount += amount;
            // The logged total is the stack after adding, and the count is this gain.
            self.LogEquip(item, item.Amount, amount, logFrom, LogActionType.Increase);
        }

        /// <summary>
        /// 扣除道具、装备或货币（调用方先检查数量）；背包道具扣完即移除
        /// </summary>
        public static void CostItem(this Role self, int classId, int amount, string logFrom, bool addThemeProg = true)
        {
            if (amount <= 0)
            {
                return;
            }
            // Currencies are routed to the Use helpers, which keep the amount in Profile and
            // refuse on a shortfall.
            switch ((CurrencyType)classId)
            {
                case CurrencyType.Gold:
                    self.UseGold(amount, logFrom);
                    return;
                case CurrencyType.Diamond:
                    self.UseDiamond(amount, logFrom);
                    return;
                case CurrencyType.UnitExp:
                    self.UseUnitExp(amount, logFrom);
                    return;
            }
            // Equipment is not held in Items, so its deduction is handed to the equipment
            // container.
            if (ItemConfigCategory.Instance.GetItemType(classId) == ItemType.Equip)
            {
                self.Equips.CostEquip(classId, amount, logFrom);
                return;
            }
            ItemEns item = self.Items.Get(classId);
            // A shortfall is logged and nothing is deducted; no partial deduction happens.
            if (item == null || item.Amount < amount)
            {
                Log.Error($"道具不足：{self.Guid} {classId} {item?.Amount ?? 0}<{amount} {logFrom}");
                return;
            }
            item.Amount -= amount;
            // An emptied stack is removed so it no longer counts in GetUsedSpace; the item object
            // is still used below for the log, with a total of 0.
            if (item.Amount == 0)
            {
                self.Items.Remove(item.Index);
            }
            self.LogEquip(item, item.Amount, amount, logFrom, LogActionType.Decrease);
        }

        public static void Cost(this Role self, int classId, int amount, string logFrom)
        {
            self.CostItem(classId, amount, logFrom);
        }

        /// <summary>
        /// 能否放下这项奖励：背包满且是新的背包道具时为 "Bag_Full"，否则为 null
        /// </summary>
        public static string CheckBonus(this Role self, int itemId, int amount)
        {
            ItemConfig config = ItemConfigCategory.Instance.Get(itemId);
            // No check is needed when the config is unknown, the amount is not positive, the type
            // does not take a bag slot, or the item already stacks in an existing slot.
            if (config == null || amount <= 0 || (config.ItemType & NotInBag) != 0 || self.Items.Contains(itemId.ToString()))
            {
                return null;
            }
            // Example: with 500 slots used, a new bag item gives "Bag_Full"; with 499 used, it
            // fits.
            return self.GetUsedSpace() >= BagSpace ? "Bag_Full" : null;
        }

        /// <summary>
        /// 检查是否够
        /// </summary>
        public static bool CheckCost(this Role self, int itemId, int value = 1)
        {
            // A non-positive cost always counts as affordable. This goes through GetItemNum, so
            // currencies above int.MaxValue compare as int.MaxValue.
            return value <= 0 || self.GetItemNum(itemId) >= value;
        }

        /// <summary>
        /// 够不够：不够时为错误键（钻石 NotEnough_Diamond，其他 NotEnough_Item），够为 null
        /// </summary>
        public static string CheckCostX(this Role self, int itemId, int value)
        {
            if (self.CheckCost(itemId, value))
            {
                return null;
            }
            // Only the diamond id gets its own key; gold and unit exp share the item key.
            return itemId == (int)CurrencyType.Diamond ? "NotEnough_Diamond" : "NotEnough_Item";
        }

        /// <summary>
        /// 能否放下这些奖励：第一项放不下的错误键，都放得下为 null
        /// </summary>
        public static string CheckBonus(this Role self, IList<BonusInfo> bonusInfos)
        {
            // A null list counts as empty and yields null. Each entry is checked against the bag
            // as it stands, and no slots are reserved between entries.
            foreach (BonusInfo info in bonusInfos ?? new List<BonusInfo>())
            {
                string error = self.CheckBonus(info.ClassId, info.Amount);
                if (error != null)
                {
                    return error;
                }
            }
            return null;
        }

        public static bool CheckCost(this Role self, CurrencyType type, int value) => self.CheckCost((int)type, value);

        /// <summary>
        /// These compare the long balances directly, without the int clamp that GetItemNum applies.
        /// </summary>
        public static bool CheckGold(this Role self, int value) => self.Profile.Gold >= value;

        public static bool CheckUnitExp(this Role self, int value) => self.Profile.UnitExp >= value;

        public static bool CheckDiamond(this Role self, int value) => self.Profile.Diamond >= value;

        public static void UseGold(this Role self, int value, string logFrom)
        {
            self.Profile.Gold = Use(self, (int)CurrencyType.Gold, self.Profile.Gold, value, logFrom);
        }

        public static void UseUnitExp(this Role self, int value, string logFrom)
        {
            self.Profile.UnitExp = Use(self, (int)CurrencyType.UnitExp, self.Profile.UnitExp, value, logFrom);
        }

        public static void UseDiamond(this Role self, int value, string logFrom)
        {
            // The balance before the call is kept so the lifetime spend counter grows by what was
            // actually taken; when Use refuses, the difference is 0. Example: 100 before, use 30,
            // the balance becomes 70 and UseDiamond grows by 30.
            long before = self.Profile.Diamond;
            self.Profile.Diamond = Use(self, (int)CurrencyType.Diamond, before, value, logFrom);
            self.SerProfile.UseDiamond += before - self.Profile.Diamond;
        }

        public static void AddGold(this Role self, long value, string logFrom, int magicType = 0)
        {
            self.Profile.Gold = Add(self, (int)CurrencyType.Gold, self.Profile.Gold, value, logFrom);
        }

        public static void AddUnitExp(this Role self, long value, string logFrom, int magicType = 0)
        {
            self.Profile.UnitExp = Add(self, (int)CurrencyType.UnitExp, self.Profile.UnitExp, value, logFrom);
        }

        public static void AddDiamond(this Role self, long value, string logFrom, int magicType = 0)
        {
            long before = self.Profile.Diamond;
            self.Profile.Diamond = Add(self, (int)CurrencyType.Diamond, before, value, logFrom);
            // Grows the lifetime gain counter by the actual change, which is 0 when value was not
            // positive.
            self.SerProfile.GainDiamond += self.Profile.Diamond - before;
        }

        private static long Use(Role self, int classId, long current, int value, string logFrom)
        {
            // Non-positive values leave the balance untouched and write no log.
            if (value <= 0)
            {
                return current;
            }
            // A shortfall returns the balance unchanged, so the caller's assignment writes the
            // same value back.
            if (current < value)
            {
                Log.Error($"货币不足：{self.Guid} {classId} {current}<{value} {logFrom}");
                return current;
            }
            // The log carries the balance after the deduction and the amount taken.
            Write(self, classId, current - value, value, logFrom, LogActionType.Decrease);
            return current - value;
        }

        private static long Add(Role self, int classId, long current, long value, string logFrom)
        {
            // Adds have no upper cap here; the sum is kept as a long.
            if (value <= 0)
            {
                return current;
            }
            Write(self, classId, current + value, value, logFrom, LogActionType.Increase);
            return current + value;
        }

        /// <summary>
        /// 道具流水：增减数量与之后的总数
        /// </summary>
        public static void LogEquip(this Role self, ItemEns item, int total, int count, string logFrom, LogActionType action)
        {
            Write(self, item.ClassId, total, count, logFrom, action);
        }

        private static void Write(Role self, int classId, long total, long count, string logFrom, LogActionType action)
        {
            // One line per change: guid, action, class id, changed count and the total afterwards,
            // then the source tag.
            Log.Event("item", $"{self.Guid} {action} {classId} x{count} ={total} {logFrom}");
        }

        /// <summary>
        /// Clamps only from above, so long balances fit the int return of GetItemNum.
        /// </summary>
        private static int ToInt(long value) => value > int.MaxValue ? int.MaxValue : (int)value;
    }
}
