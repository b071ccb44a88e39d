/*
 * Looks up a role's bag equipment, worn equipment, items and holy items, and adds or spends bag
 * equipment. Bag equipment is stacked: each class id has one entry whose instance id is the class
 * id itself, and adding a piece increments its Amount.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色的装备与圣物：查找、入包、消耗
    /// </summary>
    public static class RoleEquipExtension
    {
        /// <summary>
        /// 背包里的装备
        /// </summary>
        public static EquipEns GetEquip(this Role self, long iid) => self.Equips.Get(iid);

        /// <summary>
        /// 英雄身上的装备
        /// </summary>
        public static HeroEquipEns GetHeroEquip(this Role self, long iid) => self.HeroEquips.Get(iid);

        /// <summary>
        /// 背包里的道具或装备
        /// </summary>
        public static ItemEns GetItemOrEquip(this Role self, long iid) => self.GetItem(iid) ?? self.GetEquip(iid);

        /// <summary>
        /// Gives 0 when the id matches neither an item nor a piece of equipment.
        /// </summary>
        public static int GetItemOrEquipNumByIID(this Role self, long iid) => self.GetItemOrEquip(iid)?.Amount ?? 0;

        public static HolyItemEns GetHolyItem(this Role self, string unitId) => self.HolyItems.Get(unitId);

        /// <summary>
        /// 按背包键消耗装备（同按实例 id 消耗）
        /// </summary>
        public static void CostEquip(this Role self, string index, int amount, string logFrom)
        {
            // The string key is converted with UID before spending.
            self.Equips.CostEquip(index.UID(), amount, logFrom);
        }

        /// <summary>
        /// 一件装备入包：以配置 id 为实例 id 叠放
        /// </summary>
        public static EquipEns AddBagEquip(this Role self, int classId, bool isLock)
        {
            // Reuses the stack keyed by the class id, or creates it holding only ClassId on the
            // first add.
            EquipEns equip = self.Equips.Get((long)classId) ?? (EquipEns)self.Equips.New(classId.UID(), new DData("ClassId", classId));
            equip.Amount += 1;
            // Lock is overwritten on every add, so the latest add decides the lock for the whole
            // stack.
            equip.Lock = isLock;
            self.LogEquip(equip, equip.Amount, 1, "入包", LogActionType.Increase);
            return equip;
        }

        public static void SetHolyItemLevel(this DContainer<HolyItemEns> self, int unitId, int level)
        {
            // Creates the entry keyed by the unit id string if it's missing, then sets its level.
            HolyItemEns ens = self.Get(unitId) ?? (HolyItemEns)self.New(unitId.ToString(), new DData());
            ens.Level = level;
        }

        public static void RemoveHolyItem(this DContainer<HolyItemEns> self, int unitId)
        {
            self.Remove(unitId.ToString());
        }
    }
}
