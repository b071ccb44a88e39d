/*
 * Holds the number of seconds in a day, 24 × 60 × 60 = 86400.
 */
namespace ETModel
{
    /// <summary>
    /// 时间常量（秒）
    /// </summary>
    public static class DateConstant
    {
        public const int DAY_SECOND = 24 * 60 * 60;
    }
}
