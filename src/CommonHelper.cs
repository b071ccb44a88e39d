/*
 * Returns the weekdays a race's tower opens, read from CommonConfig.RaceTowerOpenDay; an
 * unconfigured race gets a new empty list on every call.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 读取通用常数
    /// </summary>
    public class CommonHelper
    {
        public static readonly CommonHelper Instance = new CommonHelper();

        /// <summary>
        /// 势力塔开放的星期（周一为 1），未配置的势力不开放
        /// </summary>
        public List<int> GetRaceTowerOpenDay(int race)
        {
            return CommonConfig.RaceTowerOpenDay.TryGetValue(race, out List<int> days) ? days : new List<int>();
        }
    }
}
