namespace ETModel
{
    /// <summary>
    /// 聊天频道（红包等按频道发送）
    /// </summary>
    public enum ChatChannel
    {
        World = 1,
        Legion = 2,
    }
}
