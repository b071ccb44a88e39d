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
    }
}
