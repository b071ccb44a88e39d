/*
 * Formats a fixed-point value to a set number of decimals through its double form, always with a
 * dot as the separator.
 */
using System.Globalization;

namespace Assets.Scripts.Common.ExtensionTools
{
    public static class Fix64Extension
    {
        /// <summary>
        /// 保留 digits 位小数的文本
        /// </summary>
        public static string Format(this Fix64 value, int digits)
        {
            return value.dbl_value.ToString("F" + digits, CultureInfo.InvariantCulture);
        }
    }
}
