/*
 * One reward entry, an item config id with an amount, plus builders from flat (id, amount) arrays
 * and export to DData records. Type looks the id up in the item config first and falls back to the
 * unit config, so an id known to neither reads as None. BonusInfos merges these entries by id.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一项奖励：道具 id 与数量
    /// </summary>
    public class BonusInfo
    {
        public int ClassId { get; set; }

        public int Amount { get; set; }

        /// <summary>
        /// 道具类型（配置的类型；不是道具的单位为 Unit）
        /// </summary>
        public ItemType Type => ItemConfigCategory.Instance.Get(this.ClassId)?.ItemType
            ?? (ETHotfix.UnitConfigCategory.Instance.Get(this.ClassId) != null ? ItemType.Unit : ItemType.None);

        /// <summary>
        /// Amount defaults to 0 when omitted.
        /// </summary>
        public static BonusInfo Build(int classId, int amount = 0)
        {
            return new BonusInfo { ClassId = classId, Amount = amount };
        }

        /// <summary>
        /// 掉落表的一项（类型, 道具 id, 数量, 概率）：类型由道具配置得出，概率由调用方掷过
        /// </summary>
        public static BonusInfo Build(int type, int classId, int amount, float rate)
        {
            return Build(classId, amount);
        }

        /// <summary>
        /// （道具 id, 数量）对转成奖励列表
        /// </summary>
        public static List<BonusInfo> BuildList(int[] pairs)
        {
            List<BonusInfo> infos = new List<BonusInfo>();
            // Walks the pairs two at a time; a null array gives an empty list and a trailing odd
            // element is dropped, e.g. {10, 2, 11} gives one entry (10, 2).
            for (int i = 0; pairs != null && i + 1 < pairs.Length; i += 2)
            {
                infos.Add(Build(pairs[i], pairs[i + 1]));
            }
            return infos;
        }

        public DData Export()
        {
            // The record uses keys ID and Num, not the property names.
            return new DData("ID", this.ClassId, "Num", this.Amount);
        }

        public static DData Export(int classId, int amount)
        {
            return Build(classId, amount).Export();
        }

        /// <summary>
        /// （道具 id, 数量）对转成附件数组
        /// </summary>
        public static DData[] Export(int[] pairs)
        {
            if (pairs == null)
            {
                return new DData[0];
            }
            // Integer division drops a trailing odd element, e.g. length 5 gives 2 records; a null
            // array gives an empty array.
            DData[] result = new DData[pairs.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Build(pairs[2 * i], pairs[2 * i + 1]).Export();
            }
            return result;
        }
    }
}
