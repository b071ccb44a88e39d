/*
 * Config rows mapping each game server id to its district id; base lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 游戏服（按 AppId）所属的区组
    /// </summary>
    public class GameServerConfig : IConfig
    {
        public int Id { get; set; }

        public int DistId;
    }

    public class GameServerConfigCategory : ConfigCategory<GameServerConfigCategory, GameServerConfig>
    {
    }
}
