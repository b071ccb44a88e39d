using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 游戏日志（本进程的 LogRecordComponent）
    /// </summary>
    public static class LogRecord
    {
        /// <summary>
        /// 全服日志
        /// </summary>
        public static void SendServer(string type, params object[] args)
            => LogRecordComponentSystem.MSG_G2G_LOG_RECORD(LogRecordComponent.Instance, MsgArgs.BuildLogRecordSendArgs(type, args)).Coroutine();

        /// <summary>
        /// 清除角色的某类日志（server：所有区组；本进程只有本区组）
        /// </summary>
        public static void Clear(string type, string guid, bool server)
            => LogRecordComponentSystem.MSG_G2G_CLEAR_LOG_RECORD(LogRecordComponent.Instance, new DData("type", type, "guid", guid)).Coroutine();
    }
}
