/*
 * Holds the startup options and the nested Settings, whose field initializers give the defaults.
 */
namespace ETModel
{
    /// <summary>
    /// 启动参数，读自 config/Settings.json
    /// </summary>
    public class Options
    {
        public int AppId = 1;

        public AppType AppType = AppType.AllServer;

        public string Name = "Game";

        public int DistId = 1;

        /// <summary>
        /// 开服时间（秒）
        /// </summary>
        public int OpenDayTime;

        public bool IsStressMode;

        public Settings Settings = new Settings();

        /// <summary>
        /// Defaults to battle server 1 on the local host at port 20001.
        /// </summary>
        public BattleServerConfig BattleServer = new BattleServerConfig { Id = 1, InnerIPPort = "127.0.0.1:20001" };
    }

    public class Settings
    {
        /// <summary>
        /// Redis endpoint, defaulting to the local host on port 6379.
        /// </summary>
        public string Redis = "127.0.0.1:6379";

        public bool DisableGooglePush;

        /// <summary>
        /// 游戏时间的时区（小时）
        /// </summary>
        public int TimeZone = 8;

        public bool Trace;

        /// <summary>
        /// 开放 GM 功能（测试服）
        /// </summary>
        public bool OpenGM;

        /// <summary>
        /// 主题特权购买时另发特权卡道具（VER.UseVipFakeItem）
        /// </summary>
        public bool UseVipFakeItem;
    }
}
