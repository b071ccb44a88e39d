/*
 * Converts ids to lowercase base-36 strings and back, and reads the server number from the top 16
 * bits of an id. Within range, UID(long) and UID(string) round-trip, for example 71 to "1z" and
 * back to 71.
 */
using System.Text;

namespace ETModel
{
    /// <summary>
    /// id 与字符串 guid 的互转（36 进制），以及从 id 取出所属服务器编号
    /// </summary>
    public static class RadixHelper
    {
        private const string Digits = "0123456789abcdefghijklmnopqrstuvwxyz";

        public static string UID(this long id)
        {
            if (id == 0)
            {
                return "0";
            }
            bool negative = id < 0;
            ulong value = negative ? (ulong)(-id) : (ulong)id;
            StringBuilder sb = new StringBuilder();
            while (value > 0)
            {
                // Each remainder is prepended, so the most significant digit ends up first. 71 is
                // 1*36 + 35, which gives "1z".
                sb.Insert(0, Digits[(int)(value % 36)]);
                value /= 36;
            }
            return negative ? "-" + sb : sb.ToString();
        }

        public static string UID(this int id) => UID((long)id);

        public static long UID(this string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return 0;
            }
            bool negative = guid[0] == '-';
            long value = 0;
            for (int i = negative ? 1 : 0; i < guid.Length; i++)
            {
                // Parsing ignores case. Any character outside 0-9 and a-z makes the whole result
                // 0, as does a null or empty string or a lone "-".
                int digit = Digits.IndexOf(char.ToLowerInvariant(guid[i]));
                if (digit < 0)
                {
                    return 0;
                }
                value = value * 36 + digit;
            }
            return negative ? -value : value;
        }

        /// <summary>
        /// id 的高 16 位是生成它的服务器编号（见 IdGenerater）
        /// </summary>
        public static int AppId(long id) => (int)((ulong)id >> 48);

        /// <summary>
        /// The shift is done on the unsigned value, so sign bits cannot enter and the result is
        /// always 0..65535.
        /// </summary>
        public static int AppId(string guid) => AppId(UID(guid));
    }
}
