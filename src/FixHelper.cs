/*
 * Conversions for fixed-point values: seconds to whole milliseconds, and an array to a
 * three-component vector.
 */
namespace ETHotfix
{
    public static class FixHelper
    {
        /// <summary>
        /// 秒换算成毫秒
        /// </summary>
        public static long MilliSec(this Fix64 seconds)
        {
            // Example: 1.5 seconds times 1000 gives 1500.
            return (seconds * 1000).long_value;
        }

        public static long MilliSec(this float seconds)
        {
            return MilliSec((Fix64)seconds);
        }

        public static Fix3 Array2Vector(Fix64[] values)
        {
            Fix3 vector = Fix3.zero;
            // A null or short array leaves the missing components at zero, and entries past the
            // third are ignored, so [2, 3] gives (2, 3, 0).
            if (values == null)
            {
                return vector;
            }
            if (values.Length > 0)
            {
                vector.x = values[0];
            }
            if (values.Length > 1)
            {
                vector.y = values[1];
            }
            if (values.Length > 2)
            {
                vector.z = values[2];
            }
            return vector;
        }
    }
}
