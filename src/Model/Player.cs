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
    }
}
