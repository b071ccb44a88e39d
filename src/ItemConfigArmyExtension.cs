/*
 * Queries the item table for equipment and for shape blueprint pieces.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 道具表里装备与形态图纸的查询：装备部位为 1 &lt;&lt; ChildType
    /// </summary>
    public static class ItemConfigArmyExtension
    {
        public static EquipType GetEquipType(this ItemConfigCategory self, int classId)
        {
            ItemConfig config = self.Get(classId);
            // Example: ChildType 3 gives 1 << 3 = 8, while an unknown class id gives
            // EquipType.None.
            return config == null ? EquipType.None : (EquipType)(1 << config.ChildType);
        }

        /// <summary>
        /// 第 pos 个部位（ChildType）该品质的装备
        /// </summary>
        public static int GetHeroEquip(this ItemConfigCategory self, int pos, Quality quality)
        {
            // Returns the first match in table order, or 0 when no equipment has that slot and
            // quality.
            return self.Values.FirstOrDefault(c => c.ItemType == ItemType.Equip && c.ChildType == pos && c.Quality == (int)quality)?.Id ?? 0;
        }

        /// <summary>
        /// 该品质全部形态的图纸碎片
        /// </summary>
        public static List<int> GetShapeChipList(this ItemConfigCategory self, Quality quality)
        {
            // Maps each shape of the quality to its piece id through ItemHelper.GetPieceId.
            return ShapesConfigCategory.Instance.GetShapesByQuality((int)quality).Select(ItemHelper.GetPieceId).ToList();
        }
    }
}
