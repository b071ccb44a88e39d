/*
 * Each type holds its own bit, from 1 up to 1 << 14, so a mask such as Gold | Diamond tests
 * several types at once with a bitwise and.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 道具类型（按位，可组合判断）
    /// </summary>
    [Flags]
    public enum ItemType
    {
        /// <summary>
        /// None has no bits set, so no mask ever matches it.
        /// </summary>
        None = 0,
        Gold = 1,
        Diamond = 1 << 1,
        UnitExp = 1 << 2,
        Exp = 1 << 3,
        Item = 1 << 4,
        Box = 1 << 5,
        SoulStone = 1 << 6,
        Chip = 1 << 7,
        ShapeCard = 1 << 8,
        Hyp = 1 << 9,
        EngineCoinChip = 1 << 10,
        Equip = 1 << 11,
        Unit = 1 << 12,
        ShapeChip = 1 << 13,
        QualityItem = 1 << 14,
    }
}
