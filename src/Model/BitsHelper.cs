/*
 * Bit helpers on long and int: reading a bit, setting or clearing one in place, and counting ones
 * or zeros. Bit indexes out of range read as false and leave values unchanged.
 */
namespace ETModel
{
    public static class BitsHelper
    {
        /// <summary>
        /// value 的第 bit 位是否为 1
        /// </summary>
        public static bool CheckBit(long value, int bit)
        {
            // The range is checked first because C# masks shift counts; without the check, bit 64
            // would test bit 0.
            return bit >= 0 && bit < 64 && (value >> bit & 1) != 0;
        }

        public static bool CheckBit(this int value, int bit)
        {
            return bit >= 0 && bit < 32 && (value >> bit & 1) != 0;
        }

        /// <summary>
        /// 把 value 的第 bit 位设为 flag
        /// </summary>
        public static void SetBit(ref this int value, int bit, bool flag)
        {
            if (bit < 0 || bit >= 32)
            {
                return;
            }
            // Example: value 5 with bit 1 set to true gives 7, and value 5 with bit 0 set to false
            // gives 4.
            value = flag ? value | 1 << bit : value & ~(1 << bit);
        }

        /// <summary>
        /// 32 位中取值为 count（1 或 0）的位数
        /// </summary>
        public static int GetBitsCount(this int value, bool count)
        {
            int ones = 0;
            // Each v &= v - 1 clears the lowest set bit, so the loop runs once per one; the uint
            // cast makes -1 count as 32 ones.
            for (uint v = (uint)value; v != 0; v &= v - 1)
            {
                ones++;
            }
            // Zeros are 32 minus ones; e.g. 5 has 2 ones and 30 zeros.
            return count ? ones : 32 - ones;
        }
    }
}
