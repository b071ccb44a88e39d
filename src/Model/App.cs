using System;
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

        public static AppType AppType => Options.AppType;

        public static int AppId => Options.AppId;

        public static int DistId => Options.DistId;

        public static string Name => Options.Name;

        public static int OpenDayTime => Options.OpenDayTime;

        public static string ConfigPath(string file)
        {
            return Path.Combine(AppContext.BaseDirectory, "config", file);
        }

        public static void LoadOptions(string file = "Settings.json")
        {
            string path = ConfigPath(file);
            Options = File.Exists(path) ? JsonConvert.DeserializeObject<Options>(File.ReadAllText(path)) : new Options();
            IdGenerater.AppId = Options.AppId;
        }

        /// <summary>
        /// 开服第几天（开服当天为第 1 天）
        /// </summary>
        public static int GetOpenDays()
        {
            return (DateMgr.Game.GetDayStartTime() - DateMgr.Game.GetDayStartTime(OpenDayTime)) / DateMgr.Game.SecondADay + 1;
        }
    }
}
