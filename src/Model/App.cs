/*
 * Gives process-wide access to startup options loaded from a JSON settings file, sessions cached
 * by address, and the server's open day count. Until LoadOptions runs, the defaults of a new
 * Options are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ETModel
{
    /// <summary>
    /// 本进程：角色、编号与启动参数
    /// </summary>
    public static class App
    {
        public static Options Options { get; private set; } = new Options();

        /// <summary>
        /// 本服的启动配置（战斗服地址等）
        /// </summary>
        public static Options Config => Options;

        public static AppType AppType => Options.AppType;

        public static int AppId => Options.AppId;

        public static int DistId => Options.DistId;

        public static string Name => Options.Name;

        public static int OpenDayTime => Options.OpenDayTime;

        private static readonly Dictionary<string, Session> s_Sessions = new Dictionary<string, Session>();

        /// <summary>
        /// 到另一服务器角色的会话；所有角色都在本进程，消息在进程内送达
        /// </summary>
        public static Session GetSession(string address)
        {
            // A null address shares the empty-string entry; one session is created per address and
            // reused afterwards.
            if (!s_Sessions.TryGetValue(address ?? "", out Session session))
            {
                s_Sessions[address ?? ""] = session = new Session(address);
            }
            return session;
        }

        public static string ConfigPath(string file)
        {
            return Path.Combine(AppContext.BaseDirectory, "config", file);
        }

        public static void LoadOptions(string file = "Settings.json")
        {
            string path = ConfigPath(file);
            // A missing file falls back to default options instead of failing.
            Options = File.Exists(path) ? JsonConvert.DeserializeObject<Options>(File.ReadAllText(path)) : new Options();
            // Keeps the id generator's app id in step with the loaded options.
            IdGenerater.AppId = Options.AppId;
        }

        /// <summary>
        /// 开服第几天（开服当天为第 1 天）
        /// </summary>
        public static int GetOpenDays()
        {
            // Both times are rounded down to day start, so the opening day gives 0 / SecondADay +
            // 1 = 1 and the next day gives 2.
            return (DateMgr.Game.GetDayStartTime() - DateMgr.Game.GetDayStartTime(OpenDayTime)) / DateMgr.Game.SecondADay + 1;
        }
    }
}
