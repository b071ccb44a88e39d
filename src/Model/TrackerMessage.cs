namespace ETModel
{
    /// <summary>
    /// 被追踪（发送失败时记录）的消息种类
    /// </summary>
    public enum TrackerMessage
    {
        PushRole = 1,
    }
}
