/*
 * Sends push notifications to offline players, using device tokens stored in Redis. The scheduled
 * paths read a per-config Redis hash of guids, skip guids whose player is connected, fetch their
 * tokens from the shared token hash and push the config's title and content. The hourly event on
 * the login app handles configs flagged Hour and removes the guids it sends to. A daily
 * ChainTimer, built from each config's times, fires PushNotification with a config id. Every send
 * goes through PN, which Awake leaves unassigned when Google push is disabled, so the
 * null-conditional calls then do nothing.
 */
using System.Collections.Generic;
using ETModel;
using Newtonsoft.Json;

namespace ETHotfix
{
    [ObjectSystem]
    public class PushNotificationAwakeSystem : AwakeSystem<PushNotificationComponent>
    {
        public override void Awake(PushNotificationComponent self)
        {
            PushNotificationSystem.Awake(self);
        }
    }
    [ObjectSystem]
    public class PushNotificationLoadSystem : LoadSystem<PushNotificationComponent>
    {
        public override void Load(PushNotificationComponent self)
        {
            PushNotificationSystem.Load(self);
        }
    }
    [Event("Hourly")]
    public class Event_PushNotificationHour : AEvent<long, int>
    {
        public override void Run(long now, int hour)
        {
            // Only the login app process reacts to the hourly tick.
            if (!App.AppType.Is(AppType.Login)) return;
            SingleComponent<PushNotificationComponent>.Instance.OnHourEvent();
        }
    }
    public static class PushNotificationSystem
    {
        /// <summary>
        /// Hash holding each guid's token under the guid as field; both scheduled paths read tokens
        /// from it in bulk.
        /// </summary>
        public const string RolePushToken = "r_token";
        
        /// <summary>
        /// Writes the token to two places: the shared token hash and the "fbt" field of the guid's
        /// own "sp" key. Neither write is awaited, so a failure is not reported to the caller.
        /// </summary>
        public static void SetToken(this PushNotificationComponent self, string guid, string token)
        {
            Redis.USER.SetHashAsync(RolePushToken, guid, token).Coroutine();
            Redis.USER.SetHashAsync(RedisConst.GenerateKey(guid, "sp"), "fbt", token).Coroutine();
        }
        public static void PushToRole(this PushNotificationComponent self, Role role, string title, string content)
        {
            self.PushNotification(role.SerProfile.FirebaseToken, title, content);
        }
        public static void PushNotification(this PushNotificationComponent self, string token, string title, string content)
        {
            self.PN?.Push(token, title, content);
        }
        public static void PushNotifications(this PushNotificationComponent self, List<string> tokens, string title, string content)
        {
            self.PN?.Push(tokens, title, content);
        }

        public static void Awake(this PushNotificationComponent self)
        {
            // When DisableGooglePush is set, PN stays unassigned and no timer is built here, so
            // the send methods do nothing.
            if (App.Options.Settings.DisableGooglePush) 
                return;
            
            self.PN = new NonePushNotification();

            self.LoadChainTimer();
        }

        public static void Load(this PushNotificationComponent self)
        {
            self.LoadChainTimer();
        }
        /// <summary>
        /// A hash value is the due time as an integer. A value that fails to parse counts as 0 and
        /// is never sent. With now at 1000, a value of 900 is sent, while 1200 waits for a later
        /// hour. Due guids are removed after the send even when no token was found for them.
        /// </summary>
        public static async void OnHourEvent(this PushNotificationComponent self)
        {
            var cfgs = PushNotificationTextConfigCategory.Instance.GetAll();
            for (int i = 0, t = cfgs.Length; i < t; i++)
            {
                var cfg = (PushNotificationTextConfig)cfgs[i];
                if (!cfg.Hour) continue;
                var dict = await Redis.USER.GetHashAllAsync(RedisConst.PUSH_KEY("push_noti", cfg.Id));
                if (dict == null || dict.Count <= 0) continue;
                var now = DateMgr.Game.Now;
                var ids = new List<string>();
                foreach (var pair in dict)
                {
                    var player = SingleComponent<PlayerComponent>.Instance.Get(pair.Key.UID());
                    // Connected players are skipped and keep their entry, so they are checked
                    // again on a later hour.
                    if (player is { IsConnected: true }) continue;
                    int.TryParse(pair.Value, out int time);
                    if (time > 0 && time <= now) ids.Add(pair.Key);
                }

                if (ids.Count <= 0) continue;
                var guidArray = ids.ToArray();
                var tokens = await Redis.USER.GetMultiHashAsync(RolePushToken, guidArray);
                if (tokens.Count > 0) SingleComponent<PushNotificationComponent>.Instance.PushNotifications(tokens, cfg.Title, cfg.Content);
                Redis.USER.RemoveMultiHashAsync(RedisConst.PUSH_KEY("push_noti", cfg.Id), guidArray).Coroutine();
            }

        }
        public static void OnTimer(ChainTimer timer)
        {
            // Hands the firing timer's State on to the lookup as a config id.
            PushNotification(timer.State);
        }

        /// <summary>
        /// Returns early for unknown ids, and for days missing from DaysOfWeek when that list is
        /// non-empty. Unlike the hourly path, stored values are ignored and nothing is removed, so
        /// the same offline guids get the message each time this config fires.
        /// </summary>
        private static async void PushNotification(int type)
        {
            var cfg = PushNotificationTextConfigCategory.Instance.Get(type);
            if (cfg == null) return;
            if (cfg.DaysOfWeek?.Length > 0)
            {
                var dayOfWeek = DateMgr.Game.GetDayOfWeek();
                if (!cfg.DaysOfWeek.Contains(dayOfWeek))
                    return;
            }

            var dict = await Redis.USER.GetHashAllAsync(RedisConst.PUSH_KEY("push_noti", type));
            if (dict == null || dict.Count <= 0) return;
            var ids = new List<string>();
            foreach (var pair in dict)
            {
                var player = SingleComponent<PlayerComponent>.Instance.Get(pair.Key.UID());
                if (player is { IsConnected: true }) continue;
                ids.Add(pair.Key);
            }

            if (ids.Count <= 0) return;
            var tokens = await Redis.USER.GetMultiHashAsync(RolePushToken, ids.ToArray());
            if (tokens.Count <= 0) return;
            SingleComponent<PushNotificationComponent>.Instance.PushNotifications(tokens, cfg.Title, cfg.Content);
        }

        /// <summary>
        /// Disposes any previous timer first, so a reload does not leave an older timer running.
        /// Nodes are second offsets from today's start and repeat daily. A config with OtherTime
        /// above zero gets one node at that offset; otherwise it gets one node per Hours entry. For
        /// example, Hours {9, 21} gives nodes at 32400 and 75600, both carrying that config's id.
        /// </summary>
        private static void LoadChainTimer(this PushNotificationComponent self)
        {
            self.Timer?.Dispose();
            var now = DateMgr.Game.Now;
            var todayTime = DateMgr.Game.GetDayStartTime();
            self.Timer = ChainTimer.Create(nameof(PushNotificationComponent))
                .SetTime(todayTime, 0)
                .SetInterval(1, TimeUnitType.Day)
                .ConfigDebug(true)
                .ConfigSkipNode(true)
                .AddNode(0, 0);

            IConfig[] cfgs = PushNotificationTextConfigCategory.Instance.GetAll();

            var tmpTimes = Pools.GetList<(int time ,int cfgId)>();
            for (int i = 0, t = cfgs.Length; i < t; i++)
            {
                var cfg = (PushNotificationTextConfig)cfgs[i];
                if (cfg.OtherTime > 0)
                {
                    tmpTimes.Add((cfg.OtherTime, cfg.Id));
                }
                else if (cfg.Hours?.Length > 0)
                {
                    for (int j = 0, len = cfg.Hours.Length; j < len; j++)
                    {
                        var hourInSecond = cfg.Hours[j] * 3600;
                        tmpTimes.Add((hourInSecond, cfg.Id));
                    }
                }
            }

            if (tmpTimes.Count > 0)
            {
                tmpTimes.SortQ(SortTime, true);
                foreach (var (time, id) in tmpTimes)
                    self.Timer.AddNode(time, id);
            }

            Pools.Release(tmpTimes);
            self.Timer.SetHandler(OnTimer).Start();
        }
        /// <summary>
        /// The sort key holds only the node's time offset, in the low 32 bits; the config id plays
        /// no part in it.
        /// </summary>
        private static ulong SortTime((int time, int cfgId) info)
        {
            ulong sortV = 0;
            sortV.SetSortValueBits(0, 32, info.time);
            return sortV;
        }
    }
}
