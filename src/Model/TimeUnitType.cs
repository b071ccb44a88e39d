/*
 * Time units whose values are their lengths in seconds, 3600 and 86400.
 */
namespace ETModel
{
    /// <summary>
    /// 时间单位（值为秒数）
    /// </summary>
    public enum TimeUnitType
    {
        Hour = 60 * 60,
        Day = 24 * 60 * 60,
    }
}
