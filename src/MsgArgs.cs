/*
 * Builds the DData argument bags that servers send to one another for actor messages, notices,
 * confirmations, options, pushes, log records, horn broadcasts, and role, team and attribute
 * lookups. Each builder lays out fixed key-value pairs, and the receiving side has to read those
 * same keys.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 服务器之间发给角色的消息参数
    /// </summary>
    public static class MsgArgs
    {
        public static DData BuildMessageArgs(long actorId, ushort msgId, DData args)
            => new DData("actor", actorId, "id", msgId, "args", args);

        public static DData BuildNoticeArgs(long actorId, string content, object[] msgArgs)
            => new DData("actor", actorId, "content", content, "args", msgArgs);

        /// <summary>
        /// Uses the same keys as BuildNoticeArgs, so only the call site tells a confirmation apart
        /// from a notice.
        /// </summary>
        public static DData BuildConfirmArgs(long actorId, string content, object[] msgArgs)
            => new DData("actor", actorId, "content", content, "args", msgArgs);

        public static DData BuildOptionArgs(long actorId, int id, DData args, string content, object[] msgArgs)
            => new DData("actor", actorId, "id", id, "data", args, "content", content, "args", msgArgs);

        public static DData BuildPushArgs(string guid, string type, DData args)
            => new DData("guid", guid, "type", type, "args", args);

        public static DData BuildLogRecordSendArgs(string type, long actorId, object[] args)
            => new DData("type", type, "actor", actorId, "args", args);

        /// <summary>
        /// The overloads without an actor id leave out the actor key entirely instead of storing 0.
        /// </summary>
        public static DData BuildLogRecordSendArgs(string type, object[] args)
            => new DData("type", type, "args", args);

        /// <summary>
        /// The horn type is stored as its int value, as is the team type in BuildTeamArgs, so
        /// readers have to cast back from int.
        /// </summary>
        public static DData BuildHornArgs(HornType type, long actorId, object[] args)
            => new DData("type", (int)type, "actor", actorId, "args", args);

        public static DData BuildHornArgs(HornType type, object[] args)
            => new DData("type", (int)type, "args", args);

        public static DData BuildRoleInfoArgs(long actorId, int type)
            => new DData("actor", actorId, "type", type);

        public static DData BuildTeamArgs(long actorId, TeamType teamType)
            => new DData("actor", actorId, "team", (int)teamType);

        public static DData BuildAttrArgs(long actorId, int attrId)
            => new DData("actor", actorId, "attr", attrId);
    }
}
