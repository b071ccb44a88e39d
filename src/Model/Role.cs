namespace ETModel
{
    /// <summary>
    /// 角色：一个账号的全部存档数据
    /// </summary>
    public class Role : Entity
    {
        public string Account { get; set; }

        public long ActorId { get; set; }

        /// <summary>
        /// ActorId 的字符串形式（UID）
        /// </summary>
        public string Guid { get; set; }

        public string Name { get; set; }

        public int CreateTime { get; set; }

        /// <summary>
        /// 在线时的玩家对象
        /// </summary>
        public Player Player { get; set; }

        private HookBattleContainer m_HookBattles;

        /// <summary>
        /// 挂机战斗
        /// </summary>
        public HookBattleContainer HookBattles => this.m_HookBattles ??= new HookBattleContainer { Domain = this };

        private ItemContainer m_Items;
        private DContainer<Mail> m_Mails;

        private PlayerProfile m_Profile;

        public PlayerProfile Profile => this.m_Profile ??= new PlayerProfile { Domain = this };

        /// <summary>
        /// 背包道具
        /// </summary>
        public ItemContainer Items => this.m_Items ??= new ItemContainer { Domain = this };

        /// <summary>
        /// 本次操作获得的奖励，ExportBonus 时发给客户端并清空
        /// </summary>
        public RewardInfos Rewards { get; } = new RewardInfos();

        public DrawInfo DrawInfo { get; } = new DrawInfo();

        public DContainer<Mail> Mails => this.m_Mails ??= new DContainer<Mail> { Domain = this };

        public Role()
        {
        }

        public Role(string account, long actorId)
        {
            this.Account = account;
            this.ActorId = actorId;
            this.Guid = actorId.UID();
            this.Name = account;
        }
    }
}
