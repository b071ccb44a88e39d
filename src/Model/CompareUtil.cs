/*
 * Tests whether two values of any enum overlap as flags.
 */
using System;

namespace ETModel
{
    public static class CompareUtil
    {
        /// <summary>
        /// 两个按位枚举有共同的位
        /// </summary>
        public static bool Is<T>(this T a, T b) where T : struct, Enum
        {
            // Both values are widened to long before the AND, e.g. 0b0101 and 0b0100 share a bit;
            // a zero value never matches.
            return (Convert.ToInt64(a) & Convert.ToInt64(b)) != 0;
        }
    }
}
