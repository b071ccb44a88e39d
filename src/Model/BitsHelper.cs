namespace ETModel
{
    public static class BitsHelper
    {
        /// <summary>
        /// value 的第 bit 位是否为 1
        /// </summary>
        public static bool CheckBit(long value, int bit)
        {
            return bit >= 0 && bit < 64 && (value >> bit & 1) != 0;
        }

        public static void SetBit(ref int value, int bit, bool on)
        {
            value = on ? value | 1 << bit : value & ~(1 << bit);
        }
    }
}
