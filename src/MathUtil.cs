/*
 * Clamps a long to the int range instead of letting a cast wrap; for example, 3000000000 becomes
 * int.MaxValue.
 */
namespace ETHotfix
{
    public static class MathUtil
    {
        /// <summary>
        /// 截到 int 范围内
        /// </summary>
        public static int Long2Int(long value)
        {
            if (value > int.MaxValue)
            {
                return int.MaxValue;
            }
            if (value < int.MinValue)
            {
                return int.MinValue;
            }
            return (int)value;
        }
    }
}
