/*
 * Reaches a zone through the session named "zone/{id}", narrowing msgId to ushort. SendZone awaits
 * a reply, while PostDefaultZone posts to zone 0 without one.
 */
using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 大区服命令：经会话送到登记该命令的大区服处理函数
    /// </summary>
    public static class Zone
    {
        /// <summary>
        /// 发给 zone（活动开始时间等所标识的大区分组）的命令
        /// </summary>
        public static ETTask<DData> SendZone(long zone, int msgId, DData args)
            => InnerCommand.Send(App.GetSession($"zone/{zone}"), (ushort)msgId, args);

        public static void PostDefaultZone(int msgId, DData args)
            => InnerCommand.Post(App.GetSession("zone/0"), (ushort)msgId, args);
    }
}
