/*
 * Appends each message sent to another server to the tracker's record list with its time, and logs
 * a warning when sending failed.
 */
using ETModel;

namespace ETHotfix
{
    public static class MessageTrackerSystem
    {
        /// <summary>
        /// 记下一条发往某服务器的消息（failed 为发送失败）
        /// </summary>
        public static void Record(MessageTrackerComponent self, TrackerMessage type, int appId, DData args, bool failed)
        {
            self.Records.Add(new DData("type", type, "app", appId, "args", args, "failed", failed, "time", DateMgr.Game.Now));
            if (failed)
            {
                Log.Warning($"[{type}] 消息发送失败({appId}/{args})");
            }
        }
    }
}
