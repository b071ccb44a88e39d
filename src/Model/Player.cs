using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩家：在线角色的会话对象，数据都在 Role 上
    /// </summary>
    public class Player : Entity
    {
        public Role Role { get; set; }

        public bool IsConnected { get; set; }

        public long ActorId => this.Role.ActorId;

        public string Guid => this.Role.Guid;

        public string Name => this.Role.Name;

        public PlayerProfile Profile => this.Role.Profile;

        public DrawInfo DrawInfo => this.Role.DrawInfo;

        /// <summary>
        /// 发给客户端、待客户端读取的消息
        /// </summary>
        public readonly List<DData> Messages = new List<DData>();

        /// <summary>
        /// 发给客户端一条消息
        /// </summary>
        public void SendMessage(int msgId, DData args)
        {
            this.Messages.Add(new DData("id", msgId, "args", args));
        }

        /// <summary>
        /// 通知客户端刷新某项数据（type 为数据种类，value 为实例 id 等）
        /// </summary>
        public void AddExtraMessage(int type, long value = 0)
        {
            this.Messages.Add(new DData("extra", type, "value", value));
        }

        /// <summary>
        /// 给这个玩家的跑马灯
        /// </summary>
        public void Horn(int type, params object[] args)
        {
            this.Messages.Add(new DData("horn", type, "args", args));
        }
    }
}
