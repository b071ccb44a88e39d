/*
 * Wire message types for traffic between servers. Each pairs a command, or a service and message
 * id, with a byte payload holding serialized DData. The Request types expect a reply and the
 * Message types do not. The Relay variants add a target DistId and a Skip value.
 */
namespace ETModel
{
    /// <summary>
    /// 服务器之间的命令（如战斗服的 8001）
    /// </summary>
    public class InnerCommandRequest : IRequest
    {
        public ushort Command;
        /// <summary>
        /// Holds DData bytes, as produced by args.ToBytes() in InnerCommand.Send.
        /// </summary>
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
        /// <summary>
        /// Error and Message satisfy IResponse; InnerCommand fills only Data.
        /// </summary>
        public int Error { get; set; }
        public string Message { get; set; }
        public byte[] Data;
    }

    /// <summary>
    /// 游戏服发给区域服上某个玩法服务的请求
    /// </summary>
    public class AreaServiceRequest : IRequest
    {
        /// <summary>
        /// Service picks the play service on the area server, and MsgId picks the operation within
        /// it.
        /// </summary>
        public int Service;
        public ushort MsgId;
        public byte[] Data;
    }

    /// <summary>
    /// 游戏服发给区域服上某个玩法服务、不需要回复的消息
    /// </summary>
    public class AreaServiceMessage : IMessage
    {
        public int Service;
        public ushort MsgId;
        public byte[] Data;
    }

    /// <summary>
    /// 经区域服转发给区组（DistId 为 0 时发给所有加入的区组，跳过 Skip）的请求
    /// </summary>
    public class AreaServiceRelayRequest : IRequest
    {
        public int DistId;
        public int Skip;
        public int Service;
        public ushort MsgId;
        public byte[] Data;
    }

    /// <summary>
    /// 经区域服转发给区组、不需要回复的消息
    /// </summary>
    public class AreaServiceRelayMessage : IMessage
    {
        public int DistId;
        public int Skip;
        public int Service;
        public ushort MsgId;
        public byte[] Data;
    }
}
