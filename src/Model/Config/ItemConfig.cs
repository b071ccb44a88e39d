/*
 * Item table rows hold type, quality, subtype and compose target, and a category answers item
 * queries over them. After load, EndInit builds a reverse map from each compose target to the chip
 * that composes into it, and GetPiece reads that map. The other queries scan Values linearly on
 * every call. Equipment, soul stone and quality-item lookups all go through Find, which matches
 * type, subtype and quality and returns the first id or 0.
 */
using System.Collections.Generic;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 道具表
    /// </summary>
    public class ItemConfig : IConfig
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ItemType ItemType { get; set; }
        public int Quality { get; set; }
        /// <summary>
        /// 子类型：魂石为种族，碎片为 ChipType，装备为部位序号
        /// </summary>
        public int ChildType { get; set; }
        /// <summary>
        /// 可合成的目标（碎片合成的英雄或图纸）
        /// </summary>
        public int Compound { get; set; }
        public bool IsUse { get; set; }
        /// <summary>
        /// Other starts as an empty DData, so a row built without it still has a usable object.
        /// </summary>
        public DData Other { get; set; } = new DData();
    }

    public class ItemConfigCategory : ConfigCategory<ItemConfigCategory, ItemConfig>
    {
        /// <summary>
        /// Maps a compose target id to the chip item id that composes into it. It is rebuilt on
        /// every EndInit.
        /// </summary>
        private readonly Dictionary<int, int> m_Pieces = new Dictionary<int, int>();

        protected override void EndInit()
        {
            // Cleared first so a reload does not keep entries from earlier data.
            this.m_Pieces.Clear();
            foreach (ItemConfig config in this.Values)
            {
                // Only Chip and ShapeChip items with a positive Compound are indexed. If two chips
                // share a target, the one enumerated last wins.
                if (config.Compound > 0 && (config.ItemType == ItemType.Chip || config.ItemType == ItemType.ShapeChip))
                {
                    this.m_Pieces[config.Compound] = config.Id;
                }
            }
        }

        /// <summary>
        /// A missing item gives quality 0 cast to Quality.
        /// </summary>
        public Quality GetItemQuality(int id) => (Quality)(this.Get(id)?.Quality ?? 0);

        /// <summary>
        /// A missing item gives ItemType.None.
        /// </summary>
        public ItemType GetItemType(int id) => this.Get(id)?.ItemType ?? ItemType.None;

        /// <summary>
        /// For equipment, ChildType is a slot index that becomes a bit flag. ChildType 3 gives
        /// EquipType value 1 &lt;&lt; 3 = 8, and a missing item gives 1 &lt;&lt; 0 = 1.
        /// </summary>
        public EquipType GetEquipType(int id) => (EquipType)(1 << (this.Get(id)?.ChildType ?? 0));

        /// <summary>
        /// 合成为 id 的碎片，没有时为 0
        /// </summary>
        public int GetPiece(int id) => this.m_Pieces.TryGetValue(id, out int piece) ? piece : 0;

        /// <summary>
        /// Returns ids in Values order as a new list, which is empty when nothing matches.
        /// </summary>
        public List<int> GetItemsByType(ItemType type)
        {
            List<int> list = new List<int>();
            foreach (ItemConfig config in this.Values)
            {
                if (config.ItemType == type)
                {
                    list.Add(config.Id);
                }
            }
            return list;
        }

        /// <summary>
        /// Quality is compared by its int value against the stored Quality column.
        /// </summary>
        public List<int> GetItemsByQualityType(ItemType type, Quality quality)
        {
            List<int> list = new List<int>();
            foreach (ItemConfig config in this.Values)
            {
                if (config.ItemType == type && config.Quality == (int)quality)
                {
                    list.Add(config.Id);
                }
            }
            return list;
        }

        public List<int> GetShapeChipList(Quality quality) => this.GetItemsByQualityType(ItemType.ShapeChip, quality);

        /// <summary>
        /// 某部位某品质的英雄装备
        /// </summary>
        public int GetHeroEquip(int type, Quality quality) => this.Find(ItemType.Equip, type, quality);

        /// <summary>
        /// 某种族某品质的魂石
        /// </summary>
        public int GetRaceSoulStone(UnitRace race, Quality quality) => this.Find(ItemType.SoulStone, (int)race, quality);

        /// <summary>
        /// 某种族某品质的英雄升品道具
        /// </summary>
        public int GetUnitQualityItemByRaceAndQuality(UnitRace race, Quality quality) => this.Find(ItemType.QualityItem, (int)race, quality);

        /// <summary>
        /// 随机一个暗影势力种族（神裔、暗裔）的橙色魂石
        /// </summary>
        public int GetRandomDimmingSoulStone(RandomX random)
        {
            // Collects orange soul stones whose ChildType is the Demigod or Darkin race value.
            List<int> list = new List<int>();
            foreach (ItemConfig config in this.Values)
            {
                if (config.ItemType == ItemType.SoulStone && config.Quality == (int)Quality.Orange
                    && (config.ChildType == (int)UnitRace.Demigod || config.ChildType == (int)UnitRace.Darkin))
                {
                    list.Add(config.Id);
                }
            }
            // If no such stone exists the list is empty, and the result then depends on
            // SelectItem.
            return random.SelectItem(list);
        }

        /// <summary>
        /// Linear search that returns the first id, in Values order, whose type, ChildType and
        /// quality all match, or 0 when none does.
        /// </summary>
        private int Find(ItemType type, int childType, Quality quality)
        {
            foreach (ItemConfig config in this.Values)
            {
                if (config.ItemType == type && config.ChildType == childType && config.Quality == (int)quality)
                {
                    return config.Id;
                }
            }
            return 0;
        }
    }
}
