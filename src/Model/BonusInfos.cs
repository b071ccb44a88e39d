/*
 * Accumulates rewards into one summed amount per item id, then exports them as a new list of
 * BonusInfo.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 合并中的一组奖励：同一道具的数量相加
    /// </summary>
    public class BonusInfos
    {
        /// <summary>
        /// Maps item id to summed amount; Export enumerates this dictionary, so its order is the
        /// dictionary's.
        /// </summary>
        private readonly Dictionary<int, int> m_Amounts = new Dictionary<int, int>();

        public static BonusInfos Create() => new BonusInfos();

        public bool IsEmpty => this.m_Amounts.Count == 0;

        public void Add(BonusInfo info)
        {
            // Amounts for the same id add up, e.g. (5, 2) then (5, 3) gives (5, 5); an entry that
            // sums to zero stays in the map.
            this.m_Amounts.AddValue(info.ClassId, info.Amount);
        }

        public void Add(IEnumerable<BonusInfo> infos)
        {
            foreach (BonusInfo info in infos)
            {
                this.Add(info);
            }
        }

        /// <summary>
        /// 按（类型, 数量, 道具 id）加一项；类型由道具 id 决定
        /// </summary>
        public void Add(ItemType type, int amount, int classId)
        {
            // The argument order is amount before classId, unlike BonusInfo.Build.
            this.m_Amounts.AddValue(classId, amount);
        }

        public List<BonusInfo> Export() => this.m_Amounts.Select(p => BonusInfo.Build(p.Key, p.Value)).ToList();
    }
}
