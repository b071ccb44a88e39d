/*
 * Keeps in memory the server messages that failed to send, each recorded as a DData.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 发送失败的服务器消息记录
    /// </summary>
    public class MessageTrackerComponent : SingleComponent<MessageTrackerComponent>
    {
        public readonly List<DData> Records = new List<DData>();
    }
}
