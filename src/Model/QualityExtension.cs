/*
 * Ranks quality ids by their position in Order rather than by number, and every comparison goes
 * through GetQualityDelta.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 品质的先后次序与比较
    /// </summary>
    public static class QualityExtension
    {
        /// <summary>
        /// 由低到高的全部品质
        /// </summary>
        public static readonly List<int> Order = new List<int> { 1, 2, 3, 4, 41, 42, 43, 44, 5, 6 };

        /// <summary>
        /// 品质在次序中的位置；不在次序中的品质为 -1（低于一切品质）
        /// </summary>
        public static int GetQualityNo(int quality) => Order.IndexOf(quality);

        /// <summary>
        /// For example, RedPlus 41 against Gold 5 gives positions 4 and 8 and a delta of -4, so 41
        /// counts as smaller. Ids not in Order, such as 0, get -1 and rank below Blue.
        /// </summary>
        public static int GetQualityDelta(this int self, int other) => GetQualityNo(self) - GetQualityNo(other);

        public static bool IsQualitySmaller(this int self, int other) => self.GetQualityDelta(other) < 0;

        public static bool IsQualitySmaller(this int self, Quality other) => self.IsQualitySmaller((int)other);

        public static bool IsQualityGreater(this int self, int other) => self.GetQualityDelta(other) > 0;

        public static bool IsQualityGreaterOrEqual(this int self, int other) => self.GetQualityDelta(other) >= 0;

        public static bool IsQualityGreaterOrEqual(this int self, Quality other) => self.IsQualityGreaterOrEqual((int)other);

        public static bool IsGreaterOrEqual(this Quality self, Quality other) => ((int)self).IsQualityGreaterOrEqual((int)other);

        public static bool IsSmallerOrEqual(this Quality self, Quality other) => ((int)self).GetQualityDelta((int)other) <= 0;
    }
}
