/*
 * Runs a console host for the game logic. Start resets the game, registers the event assemblies,
 * loads settings and every config table, adds the scene components and schedules an hourly event.
 * Run reads stdin on a background thread into a queue, while the main thread pumps
 * EventSystem.Update, executes one queued command at a time and writes each reply as a single JSON
 * line. Execute parses a verb, an optional target and JSON arguments. Current holds the logged-in
 * player that cmd, sync and logout act on.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 启动：注册程序集、读配置、创建组件，然后在主循环中执行输入的命令
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start();
            Run(Console.In, Console.Out);
        }

        /// <summary>
        /// 注册事件系统、读设置与配置表、创建场景组件
        /// </summary>
        public static void Start()
        {
            Game.Close();
            Game.EventSystem.Add(typeof(Game).Assembly, typeof(Program).Assembly);
            App.LoadOptions();
            LoadConfigs();

            Entity scene = Game.Scene;
            scene.AddComponent<TimerComponent>();
            scene.AddComponent<AudioComponent>();
            scene.AddComponent<PlayerComponent>();
            scene.AddComponent<CommandComponent>();
            scene.AddComponent<UnlockHelper>();
            scene.AddComponent<LevelHelper>();
            scene.AddComponent<PlayerHelper>();
            scene.AddComponent<ChargeComponent>();
            scene.AddComponent<ShopComponent>();
            scene.AddComponent<CupMatchComponent>();
            scene.AddComponent<CastlePeakComponent>();
            scene.AddComponent<ZoneGodRegionComponent>();
            scene.AddComponent<LegionComponent>();
            scene.AddComponent<LegionWarComponent>();
            scene.AddComponent<LadderComponent>();
            scene.AddComponent<UnitHelper>();
            scene.AddComponent<BuffHelper>();
            scene.AddComponent<SkillHelper>();
            scene.AddComponent<GlobalAttrHelper>();
            scene.AddComponent<CastleHelper>();
            scene.AddComponent<ThroneHelper>();
            scene.AddComponent<CollectionUtil>();
            scene.AddComponent<SlotHelper>();
            scene.AddComponent<BattleValueComponent>();
            scene.AddComponent<BehaviourComponent>();
            scene.AddComponent<MapComponent>();
            scene.AddComponent<BattleServerComponent>();
            scene.AddComponent<BattleServerTestComponent>();
            scene.AddComponent<DebugComponent>();
            scene.AddComponent<ThinkingDataComponent>();
            scene.AddComponent<PowerComponent>();
            scene.AddComponent<ItemHelper>();
            scene.AddComponent<DrawHelper>();
            scene.AddComponent<DiceMapHelper>();
            scene.AddComponent<GiftPackComponent>();
            scene.AddComponent<RankComponent>();
            scene.AddComponent<LogRecordComponent>();
            scene.AddComponent<RedPacketComponent>();
            scene.AddComponent<MessageTrackerComponent>();
            scene.AddComponent<MailComponent>();
            scene.AddComponent<FriendComponent>();
            scene.AddComponent<PushNotificationComponent>();
            scene.AddComponent<ThemeComponent>();
            scene.AddComponent<AreaPlayServiceComponent>();
            scene.AddComponent<PlayServiceComponent>();
            // Anchored at the game day's start with a one-hour interval, the timer publishes
            // "Hourly" with the current game time and hour of day to event handlers.
            ChainTimer.Create("Hourly").SetTime(DateMgr.Game.GetDayStartTime(), 0).SetInterval(1, TimeUnitType.Hour).ConfigSkipNode(true).AddNode(0, 0)
                .SetHandler(timer => Game.EventSystem.Publish("Hourly", (long)DateMgr.Game.Now, DateMgr.Game.GetHourOfDay())).Start();
            // Clears any player left from an earlier Start, so commands need a fresh login.
            Current = null;
        }

        /// <summary>
        /// 最近一次 login 的玩家，cmd 为它执行
        /// </summary>
        public static Player Current { get; private set; }

        /// <summary>
        /// 读入所有配置表，表有错时在启动时即可发现
        /// </summary>
        private static void LoadConfigs()
        {
            foreach (Type type in typeof(Program).Assembly.GetTypes())
            {
                if (type.IsAbstract || !IsConfigCategory(type))
                {
                    continue;
                }
                // FlattenHierarchy lets the lookup find public static Reload and Instance declared
                // on a base class such as the generic ConfigCategory.
                MethodInfo reload = type.GetMethod("Reload", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                reload.Invoke(null, null);
                // Reading Instance after Reload touches the singleton once loading is done; the
                // value itself is discarded.
                type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            }
        }

        private static bool IsConfigCategory(Type type)
        {
            // Walks every base type upward rather than only the direct base, so a category derived
            // through an intermediate class still counts. The walk starts at BaseType, so
            // ConfigCategory<,> itself is not matched.
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ConfigCategory<,>))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 主循环：每帧执行 Update 与计时器，逐条执行输入的命令，每条回复输出一行 JSON
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            // The queue is the only hand-off between the reader thread and the main loop;
            // ConcurrentQueue lets one side enqueue while the other dequeues.
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool inputEnded = false;
            // ReadLine blocks, so reading runs on a background thread: the update loop never
            // stalls on input, and the thread does not keep the process alive after Run returns.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
                inputEnded = true;
            }) { IsBackground = true };
            reader.Start();

            // A first "ready" line tells the consumer the host accepts commands; Flush sends it at
            // once.
            output.WriteLine(new DData("ready", App.Name).ToJson());
            output.Flush();

            ETTask<DData> running = null;
            while (true)
            {
                // Update runs on every pass, including while a command is pending, so timers and
                // continuations can complete the running task.
                Game.EventSystem.Update();

                // While running is incomplete, no input is dequeued, so only one command runs at a
                // time and replies come out in input order.
                if (running != null)
                {
                    if (!running.IsCompleted)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    // Reply turns a null result into Success and an exception into Server_Error,
                    // so each command yields exactly one output line.
                    output.WriteLine(Reply(running).ToJson());
                    output.Flush();
                    running = null;
                }

                if (!lines.TryDequeue(out string text))
                {
                    // The loop ends only after the reader has hit end of input and the queue is
                    // drained. A pending command finishes first, because this point is reached
                    // only once running is null.
                    if (inputEnded && lines.IsEmpty)
                    {
                        return;
                    }
                    Thread.Sleep(1);
                    continue;
                }

                text = text.Trim();
                if (text.Length == 0)
                {
                    continue;
                }
                // quit returns at once without logging out Current.
                if (text == "quit")
                {
                    return;
                }
                running = Execute(text);
            }
        }

        /// <summary>
        /// 消息号：数字，或 GameMessage 成员的名字
        /// </summary>
        private static bool TryParseMessage(string text, out ushort msgId)
        {
            // Numeric text wins. Otherwise the name must parse and be a defined GameMessage, so
            // text outside the enum fails.
            if (ushort.TryParse(text, out msgId))
            {
                return true;
            }
            bool found = Enum.TryParse(text, out GameMessage message) && Enum.IsDefined(message);
            // msgId is assigned even when parsing fails, because out parameters must be set;
            // callers rely only on the returned flag.
            msgId = (ushort)message;
            return found;
        }

        private static DData Reply(ETTask<DData> task)
        {
            try
            {
                return task.GetResult() ?? ResponseUtil.Success;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// 执行一条命令：login/logout/cmd/server/gm/sync
        /// </summary>
        public static async ETTask<DData> Execute(string line)
        {
            // Splits into at most three parts, so spaces inside the JSON survive. Example: "cmd
            // 101 {"a": 1}" gives verb cmd, target 101 and the args text {"a": 1}.
            string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = parts[0];
            DData args;
            try
            {
                // Args are parsed before the verb is checked, so malformed JSON yields Args_Error
                // even for an unknown verb. With no third part, FromJson receives null.
                args = DData.FromJson(parts.Length > 2 ? parts[2] : null);
            }
            catch (Exception)
            {
                return ResponseUtil.CommonError("Args_Error");
            }

            switch (verb)
            {
                case "login":
                    if (parts.Length < 2)
                    {
                        return ResponseUtil.CommonError("Args_Error");
                    }
                    // A new login replaces Current without logging out the previous player.
                    Current = await PlayerComponent.Instance.LoginAsync(parts[1]);
                    Role role = Current.Role;
                    string token = args.QueryString("token");
                    // An optional token is registered for push notifications and also stored on
                    // the server profile.
                    if (token != null)
                    {
                        PushNotificationComponent.Instance.SetToken(Current.Guid, token);
                        role.SerProfile.FirebaseToken = token;
                    }
                    // The login reply summarises the role: identity, level and castle exp, figure,
                    // VIP level, every unit with its equipment IIDs, and every mail.
                    return new DData("guid", Current.Guid, "name", Current.Name, "level", role.Level, "exp", role.Castle.Exp,
                        "icon", role.Figure.Icon, "frame", role.Figure.Frame, "title", role.Figure.Title, "vip", role.Charge.Level,
                        "units", role.UnitContainer.Values.Select(u => new DData("iid", u.IID, "id", u.UnitId, "equips", u.GetEquipIIDs())).ToList(),
                        "mails", role.Mails.Values.Select(m => m.GetReadOnlyData()).ToList());
                case "logout":
                    if (Current == null)
                    {
                        return ResponseUtil.CommonError("Role_Not_Login");
                    }
                    await PlayerComponent.Instance.LogoutAsync(Current);
                    // Current is cleared only after LogoutAsync completes; if that throws, Reply
                    // reports Server_Error and Current stays set.
                    Current = null;
                    return ResponseUtil.Success;
                case "cmd":
                    if (Current == null)
                    {
                        return ResponseUtil.CommonError("Role_Not_Login");
                    }
                    if (parts.Length < 2 || !TryParseMessage(parts[1], out ushort msgId))
                    {
                        return ResponseUtil.CommonError("Args_Error");
                    }
                    return await CommandComponent.Instance.HandleAsync(Current, msgId, args);
                case "gm":
                    if (parts.Length < 2)
                    {
                        return ResponseUtil.CommonError("Args_Error");
                    }
                    // gm has no login check, so Current may be null here.
                    return await CommandComponent.Instance.HandleGMAsync(Current, parts[1], args);
                case "server":
                    if (parts.Length < 2 || !TryParseMessage(parts[1], out ushort serverMsgId))
                    {
                        return ResponseUtil.CommonError("Args_Error");
                    }
                    // server commands need no player and accept the same numeric-or-name message
                    // id as cmd.
                    return await InnerCommand.Handle(serverMsgId, args);
                case "sync":
                    if (Current == null)
                    {
                        return ResponseUtil.CommonError("Role_Not_Login");
                    }
                    // Pending messages are copied into the reply and then cleared, so each one is
                    // delivered once.
                    DData sync = new DData("msgs", Current.Messages.ToList());
                    Current.Messages.Clear();
                    if (parts.Length > 1)
                    {
                        // The optional second part is a theme id, and an unknown theme leaves
                        // "theme" null. int.Parse throws on non-numeric text, which Reply reports
                        // as Server_Error.
                        sync.Set("theme", Current.Role.GetTheme(int.Parse(parts[1]))?.GetReadOnlyData());
                    }
                    return sync;
                default:
                    return ResponseUtil.CommonError("Unknown_Command");
            }
        }
    }
}
