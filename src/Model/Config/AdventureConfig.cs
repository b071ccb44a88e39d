/*
 * Holds one adventurer (VIP) level row and turns its parallel attribute arrays into AttrInfo
 * entries; the category is a plain id lookup.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 冒险家等级（VIP）：Id 为等级，达到后的属性加成
    /// </summary>
    public class AdventureConfig : IConfig
    {
        public int Id { get; set; }

        public string[] Attrs { get; set; } = new string[0];

        public Fix64[] Values { get; set; } = new Fix64[0];

        /// <summary>
        /// ExtBonus 给的道具（与 Attrs 对齐）
        /// </summary>
        public int[] Items { get; set; } = new int[0];

        public List<AttrInfo> GetAttrs()
        {
            List<AttrInfo> list = new List<AttrInfo>();
            for (int i = 0; i < this.Attrs.Length; i++)
            {
                // Pairs each Attrs key with the Values entry at the same index, while a shorter
                // Items array gives item 0 past its end, e.g. three Attrs and one Items entry give
                // items Items[0], 0, 0.
                list.Add(AttrInfo.Create(this.Attrs[i], this.Values[i], i < this.Items.Length ? this.Items[i] : 0, true));
            }
            return list;
        }
    }

    public class AdventureConfigCategory : ConfigCategory<AdventureConfigCategory, AdventureConfig>
    {
    }
}
