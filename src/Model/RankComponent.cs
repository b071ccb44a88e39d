/*
 * Only holds state. Boards maps each (type, subType, rankDate) key to its record list, and
 * Balanced marks the keys of settled boards. Nothing here sorts or locks.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 排行榜：按（类型, 子类型, 排行日期）分榜，每榜按得分从高到低、同分按上榜时间排序
    /// </summary>
    public class RankComponent : SingleComponent<RankComponent>
    {
        public readonly Dictionary<(int type, int subType, long rankDate), List<RankRecord>> Boards = new Dictionary<(int, int, long), List<RankRecord>>();

        /// <summary>
        /// 已结算的榜，不再接受写入
        /// </summary>
        public readonly HashSet<(int type, int subType, long rankDate)> Balanced = new HashSet<(int, int, long)>();
    }
}
