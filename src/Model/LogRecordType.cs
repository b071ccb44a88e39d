/*
 * Decides whether a game-log type goes to the zone rather than the local server, by looking it up
 * in CommonConfig.ZoneServerLogRecords.
 */
using System;

namespace ETHotfix
{
    /// <summary>
    /// 游戏日志类型
    /// </summary>
    public static class LogRecordType
    {
        /// <summary>
        /// 战区（跨服）日志：跑马灯发到战区而不是本服（CommonConfig.ZoneServerLogRecords）
        /// </summary>
        public static bool IsZoneServerRecord(string type)
        {
            // A null list means no type counts as a zone record.
            return CommonConfig.ZoneServerLogRecords != null && Array.IndexOf(CommonConfig.ZoneServerLogRecords, type) >= 0;
        }
    }
}
