namespace ETModel
{
    /// <summary>
    /// 服务器之间的命令（如战斗服的 8001）
    /// </summary>
    public class InnerCommandRequest : IRequest
    {
        public ushort Command;
        public byte[] Data;
    }

    /// <summary>
    /// 不需要回复的服务器间命令
    /// </summary>
    public class InnerCommandMessage : IMessage
    {
        public ushort Command;
        public byte[] Data;
    }

    /// <summary>
    /// 服务器之间的回复，Data 为回复 DData 的字节
    /// </summary>
    public class InnerResponse : IResponse
    {
        public int Error { get; set; }
        public string Message { get; set; }
        public byte[] Data;
    }
}
