/*
 * Keeps recent log entries per type in memory, capped at MaxRecords per type, and removes a role's
 * entries on request.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class LogRecordComponentSystem
    {
        /// <summary>
        /// 记下一条日志 {type, actor(个人日志), args}
        /// </summary>
        public static async ETTask MSG_G2G_LOG_RECORD(LogRecordComponent self, DData args)
        {
            string type = args.QueryString("type");
            if (!self.Records.TryGetValue(type, out List<DData> records))
            {
                // A type's list is created when its first entry arrives.
                self.Records[type] = records = new List<DData>();
            }
            long actorId = args.QueryLong("actor");
            // An actor id of 0 or less stores a null guid, so the entry belongs to no role.
            records.Add(new DData("guid", actorId > 0 ? actorId.UID() : null, "args", args.Query("args"), "time", DateMgr.Game.Now));
            if (records.Count > LogRecordComponent.MaxRecords)
            {
                // Drops the oldest entries from the front: with MaxRecords 100, a 101st entry
                // removes the first one.
                records.RemoveRange(0, records.Count - LogRecordComponent.MaxRecords);
            }
        }

        /// <summary>
        /// 清除某类型中某角色的日志 {type, guid}
        /// </summary>
        public static async ETTask MSG_G2G_CLEAR_LOG_RECORD(LogRecordComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            if (self.Records.TryGetValue(args.QueryString("type"), out List<DData> records))
            {
                // Matches on the stored guid string; an unknown type changes nothing.
                records.RemoveAll(r => r.QueryString("guid") == guid);
            }
        }
    }
}
