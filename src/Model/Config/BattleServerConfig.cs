/*
 * Lists battle server addresses and hands them out round robin.
 */
namespace ETModel
{
    /// <summary>
    /// 战斗服地址
    /// </summary>
    public class BattleServerConfig : IConfig
    {
        public int Id { get; set; }
        public string InnerIPPort;
    }

    public class BattleServerConfigCategory : ConfigCategory<BattleServerConfigCategory, BattleServerConfig>
    {
        private int m_Index;

        /// <summary>
        /// 轮流取一个战斗服；表为空时用本服设置的战斗服
        /// </summary>
        public BattleServerConfig Polling()
        {
            if (this.m_Configs.Count == 0)
            {
                return App.Config.BattleServer;
            }
            // The values are copied into an array on each call so they can be indexed, and m_Index
            // advances on every call, e.g. with three servers the calls return positions 0, 1, 2,
            // 0.
            BattleServerConfig[] configs = new BattleServerConfig[this.m_Configs.Count];
            this.m_Configs.Values.CopyTo(configs, 0);
            return configs[this.m_Index++ % configs.Length];
        }
    }
}
