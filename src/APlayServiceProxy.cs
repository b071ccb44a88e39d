/*
 * Acts as the base for service proxies that both receive commands and send messages to other game
 * servers. Initialize copies identity values from a PlayServiceConfig, then RegisterHandlers uses
 * reflection to bind the concrete subclass's attributed methods into msgId-keyed delegate tables,
 * and finally calls the OnInitialized hook. The two Invoke overloads look up those tables and run
 * the matching handler. The outbound helpers turn a guid or actor id into an app id, look up that
 * server's config for its dist id, and pass the built message to the abstract
 * SendDist/PostDist/PostDists methods that a subclass supplies. The ranking helpers fill in
 * subType 0 or a fixed flag and forward to the abstract ranking methods. Initialize must run
 * before Invoke, because the handler tables stay empty until then.
 */
using ETModel;
using ETHotfix.Api;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    /// <summary>
    /// Subclasses supply the transport (SendDist, PostDist, PostDists, SendArea, PostArea) and the
    /// ranking storage, and declare their handlers as public methods tagged with ServerCommand or
    /// RoleCommand. Everything else here is routing and argument shaping on top of those members.
    /// </summary>
    public abstract class APlayServiceProxy : IPlayServiceProxy
    {
        #region 服务方法
        
        /// <summary>
        /// This is a get-only property with no initializer, and this class never assigns it, so it
        /// reads null unless a subclass overrides it.
        /// </summary>
        public virtual IPlayService Provider { get; }

        /// <summary>
        /// Set once by Initialize and kept so subclasses can read the whole config, not just the
        /// copied fields below.
        /// </summary>
        public PlayServiceConfig Config { get; protected set; }

        /// <summary>
        /// Copied from config.Id in Initialize and shown in the Invoke trace line, so it tells log
        /// readers which service handled a command.
        /// </summary>
        public int Id { get; protected set; }

        public int No { get; protected set; }

        public int Service { get; protected set; }
        
        /// <summary>
        /// Assigns every identity property before RegisterHandlers and OnInitialized run, so an
        /// OnInitialized override can already read Id, No, Config and Service. Calling it twice on
        /// one instance re-runs RegisterHandlers, and Dictionary.Add then throws on the first msgId
        /// that is already bound.
        /// </summary>
        public void Initialize(PlayServiceConfig config)
        {
            this.Id = config.Id;
            this.No = config.No;
            this.Config = config;
            this.Service = config.Service;
            // Registration must happen before OnInitialized, so the hook sees fully filled handler
            // tables.
            this.RegisterHandlers();
            this.OnInitialized();
            
        }

        /// <summary>
        /// Scans the runtime type, which is the concrete subclass, so handlers declared in
        /// subclasses are found. A method tagged ServerCommand becomes a Func&lt;DData,
        /// ETTask&lt;DData&gt;&gt; in m_Invokers with a display name in m_InvokerNames. A method
        /// tagged RoleCommand becomes a Func&lt;Role, DData, ETTask&lt;DData&gt;&gt; in m_Commands
        /// and is also registered with the shared CommandComponent, but only when this process is a
        /// Role app.
        /// </summary>
        public void RegisterHandlers()
        {
            // Worked out once before the loop. When false, RoleCommand methods are skipped
            // entirely, so Invoke(msgId, role, args) on such an app always finds nothing.
            var isRoleApp = AppTypeHelper.Is(App.AppType, AppType.Role);

            // These delegate types fix the required handler signatures. Delegate.CreateDelegate
            // with a target and a MethodInfo throws ArgumentException when a tagged method's
            // parameters or return type do not match, so a misdeclared handler stops registration
            // at startup instead of failing later.
            var serverHandlerType = typeof(Func<DData, ETTask<DData>>);
            var roleHandlerType = typeof(Func<Role, DData, ETTask<DData>>);
            var attr = typeof(MethodAttribute);
            // The binding flags come from Reflection.BindingPublicInvoker, so which methods are
            // visited depends on that value and not on anything in this loop.
            var methods = GetType().GetMethods(Reflection.BindingPublicInvoker);
            foreach (var m in methods)
            {
                // IsDefined with inherit true matches both ServerCommandAttribute and
                // RoleCommandAttribute, because both derive from MethodAttribute. This cheap check
                // skips untagged methods before the per-attribute lookups.
                if (!m.IsDefined(attr, true)) continue;
               
                
                // Neither attribute sets AllowMultiple, so a method carries at most one of each. A
                // method may still carry both kinds and then gets registered in both tables.
                var serverCommandAttribute = m.GetCustomAttribute<ServerCommandAttribute>();
                if (serverCommandAttribute != null)
                {
                    // Dictionary.Add throws ArgumentException if two methods declare the same
                    // server MsgId, so server msgIds must be unique within one proxy type. The
                    // as-cast cannot yield null here, because CreateDelegate was asked for exactly
                    // that delegate type.
                    m_Invokers.Add(serverCommandAttribute.MsgId,  Delegate.CreateDelegate(serverHandlerType, this, m) as Func<DData, ETTask<DData>>);
                    // The stored display name joins the id and the method name. For example, MsgId
                    // 1001 on a method OnQuery gives "1001/OnQuery", which GetInvokerName returns
                    // for trace output.
                    m_InvokerNames.Add(serverCommandAttribute.MsgId, $"{serverCommandAttribute.MsgId}/{m.Name}");
                } 

                // The server-command binding above happens on every app type; only the
                // role-command part below depends on the app being a Role app.
                if (!isRoleApp) continue;

                var roleCommandAttribute = m.GetCustomAttribute<RoleCommandAttribute>();

                if (roleCommandAttribute != null)
                {
                    // Like the server table, Add throws when two role handlers share a MsgId, even
                    // if their Category values differ, because the key is MsgId alone.
                    m_Commands.Add(roleCommandAttribute.MsgId, Delegate.CreateDelegate(roleHandlerType, this, m) as Func<Role, DData, ETTask<DData>>);
                    // Registers the category, msgId and display name with the singleton
                    // CommandComponent, so that component must already exist when Initialize runs
                    // on a Role app.
                    RoleCommandSystem.Register(SingleComponent<CommandComponent>.Instance, roleCommandAttribute.Category, roleCommandAttribute.MsgId, $"{roleCommandAttribute.MsgId}/{m.Name}");
                }
            }
        }
        
        /// <summary>
        /// Shared base type that RegisterHandlers checks with IsDefined, so any attribute derived
        /// from it marks a method for the scan. On its own it binds nothing, because only the two
        /// subclasses below are looked up by type.
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, Inherited = true)]
        protected class MethodAttribute : Attribute
        {
        }

        [AttributeUsage(AttributeTargets.Method)]
        protected class ServerCommandAttribute : MethodAttribute
        {
            /// <summary>
            /// Key into m_Invokers and m_InvokerNames, and the msgId callers pass to Invoke(msgId,
            /// args).
            /// </summary>
            public readonly ushort MsgId;

            public ServerCommandAttribute(ushort msgId)
            {
                this.MsgId = msgId;
            }
        }

        [AttributeUsage(AttributeTargets.Method, Inherited = true)]
        protected class RoleCommandAttribute : MethodAttribute
        {
            /// <summary>
            /// Key into m_Commands. It is also passed to RoleCommandSystem.Register together with
            /// Category.
            /// </summary>
            public readonly ushort MsgId;
            public readonly ushort Category;

            /// <summary>
            /// The constructor takes category first and msgId second, which is the reverse of the
            /// field order above, so attribute usages must list the category first.
            /// </summary>
            public RoleCommandAttribute(ushort category, ushort msgId)
            {
                this.Category = category;
                this.MsgId = msgId;
            }
        }

        /// <summary>
        /// Runs last in Initialize, after identity fields and handler tables are filled. The
        /// default body does nothing.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        /// <summary>
        /// The default implementation awaits nothing and completes at once. Subclasses override it
        /// to load their data.
        /// </summary>
        public virtual async ETTask LoadAsync()
        {
        }

        public virtual async ETTask UnloadAsync()
        {
        }

        public virtual async ETTask ResetAsync()
        {
        }

        public virtual void Reload()
        {
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Dispatch for server-to-server commands. An unknown msgId is not an exception: the caller
        /// gets a CommonError response carrying "Server_Command_Missing". Exceptions thrown by the
        /// handler itself are not caught here and propagate through the await.
        /// </summary>
        public async ETTask<DData> Invoke(ushort msgId, DData args)
        {
            if (!m_Invokers.TryGetValue(msgId, out var func))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            
            // The trace uses GetInvokerName, so the log shows "msgId/MethodName" instead of the
            // bare number.
            Tracer.Area.Trace("Service({0}) handle invoker({1}), with args: {2}", Id, GetInvokerName(msgId), args);
            return await func.Invoke(args);
        }

        /// <summary>
        /// Dispatch for role commands. m_Commands is filled by RegisterHandlers only on Role apps,
        /// so elsewhere this returns the "Server_Command_Missing" error for every msgId. Unlike the
        /// server overload, it writes no trace.
        /// </summary>
        public async ETTask<DData> Invoke(ushort msgId, Role role, DData args)
        {
            if (!m_Commands.TryGetValue(msgId, out var func))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }

            return await func.Invoke(role, args);
        }

        protected string GetInvokerName(ushort msgId)
        {
            // Falls back to a synthetic name when the msgId was never registered. For example,
            // msgId 42 with no handler gives "42/unknow".
            return m_InvokerNames.TryGetValue(msgId, out var name) ? name : ($"{msgId}/unknow");
        }

        /// <summary>
        /// One static instance shared by every proxy and every handler that returns it, so any
        /// change made to it is seen by all later users of Success.
        /// </summary>
        protected readonly static DData Success = new DData();

        /// <summary>
        /// Filled only by RegisterHandlers and read by Invoke(msgId, args). It holds delegates
        /// already bound to this instance.
        /// </summary>
        protected readonly Dictionary<ushort, Func<DData, ETTask<DData>>> m_Invokers = new Dictionary<ushort, Func<DData, ETTask<DData>>>();
        
        /// <summary>
        /// Parallel to m_Invokers and filled in the same step, used only to give readable names in
        /// trace output.
        /// </summary>
        protected readonly Dictionary<ushort, string> m_InvokerNames = new Dictionary<ushort, string>();
        
        /// <summary>
        /// Role handlers bound to this instance, keyed by RoleCommand MsgId. Read by Invoke(msgId,
        /// role, args).
        /// </summary>
        protected readonly Dictionary<ushort, Func<Role, DData, ETTask<DData>>> m_Commands = new Dictionary<ushort, Func<Role, DData, ETTask<DData>>>();
        #endregion
        

        #region 数据交互
        /// <summary>
        /// Routes a request to the server that owns the guid. RadixHelper.AppId pulls an app id
        /// from the guid, GameServerConfigCategory supplies that server's config, and its DistId
        /// goes to the subclass's transport.
        /// </summary>
        public async ETTask<DData> SendDist(string guid, ushort msgId, DData args)
        {
            var config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
            
            // With no config for the app id, the caller gets a "Server_Dist_Null" error response
            // instead of an exception, so callers must check the result rather than assume it
            // arrived.
            if (config == null) return ResponseUtil.CommonError("Server_Dist_Null");

            return await SendDist(config.DistId, msgId, args);
        }
        
        /// <summary>
        /// Same routing as the guid overload, but the app id is read from the numeric actor id.
        /// </summary>
        public async ETTask<DData> SendDist(long actorId, ushort msgId, DData args)
        {
            var config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId));
            
            if (config == null) return ResponseUtil.CommonError("Server_Dist_Null");

            return await SendDist(config.DistId, msgId, args);
        }

        /// <summary>
        /// The post version of the guid routing. It returns nothing, so a missing server config
        /// makes the message vanish with no error and no log.
        /// </summary>
        public void PostDist(string guid, ushort msgId, DData args)
        {
            var config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(guid));
            
            if (config == null) return;

            PostDist(config.DistId, msgId, args);
        }
        
        /// <summary>
        /// Fire-and-forget routing by actor id. All the player-facing helpers below go through
        /// this, so they share its behaviour of silently dropping the message when the config
        /// lookup fails.
        /// </summary>
        public void PostDist(long actorId, ushort msgId, DData args)
        {
            var config = GameServerConfigCategory.Instance.Get(RadixHelper.AppId(actorId));
            
            if (config == null) return;

            PostDist(config.DistId, msgId, args);
        }

        
        #endregion
        
        #region 业务方法
        
        /// <summary>
        /// Transport hook supplied by the subclass. Every request/response helper in this class
        /// ends here after resolving the dist id.
        /// </summary>
        public abstract ETTask<DData> SendDist(int distId, ushort msgId, DData args);

        /// <summary>
        /// Broadcast hook. The result is keyed by int, and the skip parameter defaults to 0.
        /// LogRecordServer and HornServer use the post form below with that default.
        /// </summary>
        public abstract ETTask<Dictionary<int, DData>> SendDists(ushort msgId, DData args, int skip = 0);

        public abstract void PostDist(int distId, ushort msgId, DData args);
        
        public abstract void PostDists(ushort msgId, DData args, int skip = 0);
        
        public abstract ETTask<DData> SendArea(ushort msgId, DData args);

        public abstract void PostArea(ushort msgId, DData args);
        #region 玩家消息
        /// <summary>
        /// 发送消息命令
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="msgId">指令ID</param>
        /// <param name="args">指令参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SendMessage(string guid, ushort msgId, DData args)
        {
            // RadixHelper.UID turns the guid into the numeric actor id, so this overload adds no
            // behaviour of its own.
            SendMessage(RadixHelper.UID(guid), msgId, args);
        }

        /// <summary>
        /// 发送消息命令
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="msgId">指令ID</param>
        /// <param name="args">指令参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SendMessage(long actorId, ushort msgId, DData args)
        {
            // The caller's msgId and args are wrapped by MsgArgs.BuildMessageArgs inside a
            // G2G_ROLE_MESSAGE envelope addressed to the actor id. The target server therefore
            // receives one fixed message type and unpacks the inner command from it.
            PostDist(actorId, (ushort)GameMessage.G2G_ROLE_MESSAGE, MsgArgs.BuildMessageArgs(actorId, msgId, args));
        }
        #endregion
        
        #region 通告类消息
        /// <summary>
        /// 发送通告
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Notice(string guid, string content, params object[] msgArgs)
        {
            Notice(RadixHelper.UID(guid), content, msgArgs);
        }

        /// <summary>
        /// 发送通告
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Notice(long actorId, string content, params object[] msgArgs)
        {
            // The notice text and its format arguments are packed by BuildNoticeArgs and sent as
            // G2G_ROLE_NOTICE to the actor's own server.
            PostDist(actorId, (ushort)GameMessage.G2G_ROLE_NOTICE, MsgArgs.BuildNoticeArgs(actorId, content, msgArgs));
        }

        /// <summary>
        /// 发送确认提醒
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(string guid, string content, params object[] msgArgs)
        {
            Confirm(RadixHelper.UID(guid), content, msgArgs);
        }

        /// <summary>
        /// 发送确认提醒
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(long actorId, string content, params object[] msgArgs)
        {
            // Plain confirm prompts are packed by BuildConfirmArgs and carry only text.
            PostDist(actorId, (ushort)GameMessage.G2G_ROLE_CONFIRM, MsgArgs.BuildConfirmArgs(actorId, content, msgArgs));
        }
        
        /// <summary>
        /// 发送确认提醒
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="id"></param>
        /// <param name="args">指令参数</param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(string guid, int id, DData args, string content, params object[] msgArgs)
        {
            Confirm(RadixHelper.UID(guid), id, args, content, msgArgs);
        }

        /// <summary>
        /// 发送确认提醒
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="id"></param>
        /// <param name="args">指令参数</param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Confirm(long actorId, int id, DData args, string content, params object[] msgArgs)
        {
            // This confirm variant packs its payload with BuildOptionArgs, the same builder that
            // Option uses, but sends it as G2G_ROLE_CONFIRM. The message id alone tells the
            // receiver whether it is a confirm or an option prompt with an id and args.
            PostDist(actorId, (ushort)GameMessage.G2G_ROLE_CONFIRM, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
        }

        /// <summary>
        /// 发送选择提醒
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="id"></param>
        /// <param name="args">指令参数</param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Option(string guid, int id, DData args, string content, params object[] msgArgs)
        {
            Option(RadixHelper.UID(guid), id, args, content, msgArgs);
        }

        /// <summary>
        /// 发送选择提醒
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="id"></param>
        /// <param name="args">指令参数</param>
        /// <param name="content">内容</param>
        /// <param name="msgArgs">内容参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Option(long actorId, int id, DData args, string content, params object[] msgArgs)
        {
            // Identical payload to the id-carrying Confirm above, sent under G2G_ROLE_OPTION
            // instead.
            PostDist(actorId, (ushort)GameMessage.G2G_ROLE_OPTION, MsgArgs.BuildOptionArgs(actorId, id, args, content, msgArgs));
        }
        #endregion

        #region 通知类消息
        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="guid">玩家ID</param>
        /// <param name="type">通知类型</param>
        /// <param name="args">通知参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Push(string guid, string type, DData args)
        {
            // The guid is used twice: once to get the app id for routing and once, unchanged, as
            // the player key inside the push payload.
            PushRoleCore(RadixHelper.AppId(guid), guid, type, args);
        }

        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="actorId">玩家ID</param>
        /// <param name="type">通知类型</param>
        /// <param name="args">通知参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Push(long actorId, string type, DData args)
        {
            // Both values come from the actor id: the app id for routing, and
            // RadixHelper.UID(actorId) turned back into the string guid that goes in the payload.
            PushRoleCore(RadixHelper.AppId(actorId), RadixHelper.UID(actorId), type, args);
        }

        /// <summary>
        /// Starts the relay with Coroutine and returns at once, so the caller never sees the
        /// outcome. Failures are handled inside SendAreaRelayAsync by logging or by tracker
        /// records.
        /// </summary>
        private void PushRoleCore(int appId, string guid, string type, DData args)
        {
            SendAreaRelayAsync(TrackerMessage.PushRole, appId, (ushort)GameMessage.G2G_PLAYER_PUSH, MsgArgs.BuildPushArgs(guid, type, args)).Coroutine();
        }
        
        /// <summary>
        /// Unlike the PostDist helpers, this path waits for the reply so it can notice failures. It
        /// resolves the config for appId and sends through SendDist to that config's dist id. A
        /// non-success reply is recorded with MessageTrackerSystem under the given TrackerMessage
        /// type. A missing config and a thrown exception are only logged and are not recorded.
        /// </summary>
        async ETVoid SendAreaRelayAsync(TrackerMessage type, int appId, ushort msgId, DData args)
        {
            var config = GameServerConfigCategory.Instance.Get(appId);
            // Without a target config there is no dist id to send to, so the push is logged and
            // dropped, and no tracker record is made.
            if (config == null)
            {
                Log.EventRed($"[{type}] 目标服务器不存在({appId}/{args})");
                return;
            }

            try
            {
                // ErrType.IsSuccess judges the reply. This also covers error responses produced
                // locally by the transport, which go to the tracker like remote failures.
                if (!ErrType.IsSuccess(await SendDist(config.DistId, msgId, args)))
                {
                    // The record keeps the type, the app id and the original args, which are
                    // enough to identify the failed push later.
                    MessageTrackerSystem.Record(SingleComponent<MessageTrackerComponent>.Instance, type, appId, args, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions end here so they do not escape the fire-and-forget coroutine. Note
                // that this path does not add a tracker record.
                Log.EventRed($"[{type}] 消息发送异常({appId}/{args})\n{e}");
            }
        }
        #endregion
        
        #region 日志类消息
        /// <summary>
        /// 发送游戏日志
        /// </summary>
        /// <param name="type">日志类型</param>
        /// <param name="guid">玩家ID</param>
        /// <param name="args">日志参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecord(string type, string guid, params object[] args)
        {
            // Turns the guid into the actor id and delegates, so player logs always go to the
            // server that owns the player.
            LogRecord(type, RadixHelper.UID(guid), args);
        }

        /// <summary>
        /// 发送游戏日志
        /// </summary>
        /// <param name="type">日志类型</param>
        /// <param name="actorId">玩家ID</param>
        /// <param name="args">日志参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecord(string type, long actorId, params object[] args)
        {
            // BuildLogRecordSendArgs gets the actor id here. The server-wide overload below uses a
            // builder call without it.
            PostDist(actorId, (ushort)GameMessage.G2G_LOG_RECORD, MsgArgs.BuildLogRecordSendArgs(type, actorId, args));
        }

        /// <summary>
        /// 发送游戏日志
        /// </summary>
        /// <param name="type">日志类型</param>
        /// <param name="args">日志参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void LogRecordServer(string type, params object[] args)
        {
            // Sends to every dist through PostDists with the default skip of 0, instead of to one
            // player's server. The payload carries no actor id.
            PostDists((ushort)GameMessage.G2G_LOG_RECORD, MsgArgs.BuildLogRecordSendArgs(type, args));
        }
        #endregion
        
        #region 喇叭消息
        /// <summary>
        /// 发送喇叭消息
        /// </summary>
        /// <param name="type">喇叭类型</param>
        /// <param name="guid">玩家ID</param>
        /// <param name="args">消息参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Horn(HornType type, string guid, params object[] args)
        {
            Horn(type, RadixHelper.UID(guid), args);
        }

        /// <summary>
        /// 发送喇叭消息
        /// </summary>
        /// <param name="type">喇叭类型</param>
        /// <param name="actorId">玩家ID</param>
        /// <param name="args">消息参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Horn(HornType type, long actorId, params object[] args)
        {
            // A player horn is sent only to the server that owns the actor, as G2G_HORN_ROLE.
            PostDist(actorId, (ushort)GameMessage.G2G_HORN_ROLE, MsgArgs.BuildHornArgs(type, actorId, args));
        }

        /// <summary>
        /// 发送喇叭消息
        /// </summary>
        /// <param name="type">喇叭类型</param>
        /// <param name="args">消息参数</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void HornServer(HornType type, params object[] args)
        {
            // A server horn goes out through PostDists as G2G_HORN_SERVER, built without an actor
            // id.
            PostDists((ushort)GameMessage.G2G_HORN_SERVER, MsgArgs.BuildHornArgs(type, args));
        }
        #endregion
        
        #region 玩家数据
        /// <summary>
        /// 获取玩家数据
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="type">数据类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetRoleInfoAsync(string guid, int type)
        {
            return GetRoleInfoAsync(RadixHelper.UID(guid), type);
        }

        /// <summary>
        /// 获取玩家数据
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="type">数据类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetRoleInfoAsync(long actorId, int type)
        {
            // Returns the raw SendDist response without unwrapping it, so the caller gets error
            // responses such as "Server_Dist_Null" as they are and must check them.
            return SendDist(actorId, (ushort)GameMessage.G2G_QUERY_PALYER, MsgArgs.BuildRoleInfoArgs(actorId, type));
        }

        /// <summary>
        /// 获取玩家阵容
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="teamType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<DData> GetTeamAsync(string guid, TeamType teamType)
        {
            return GetTeamAsync(RadixHelper.UID(guid), teamType);
        }

        /// <summary>
        /// 获取玩家阵容
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="teamType"></param>
        /// <returns></returns>
        public async ETTask<DData> GetTeamAsync(long actorId, TeamType teamType)
        {
            // After the await, the "data" entry is pulled out of the reply. Whatever the reply
            // holds under that key, including on an error reply, is what QueryData returns.
            return (await SendDist(actorId, (ushort)GameMessage.G2G_ROLE_TEAM, MsgArgs.BuildTeamArgs(actorId, teamType))).QueryData("data");
        }
        
        /// <summary>
        /// 获取玩家阵容战力
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="teamType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<long> GetTeamPowerAsync(string guid, TeamType teamType)
        {
            return GetTeamPowerAsync(RadixHelper.UID(guid), teamType);
        }

        /// <summary>
        /// 获取玩家阵容战力
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="teamType"></param>
        /// <returns></returns>
        public async ETTask<long> GetTeamPowerAsync(long actorId, TeamType teamType)
        {
            // Reads "power" from the reply, with 0 as the default passed to QueryLong, so a reply
            // without that key reads as 0 power.
            return (await SendDist(actorId, (ushort)GameMessage.G2G_ROLE_TEAM_POWER, MsgArgs.BuildTeamArgs(actorId, teamType))).QueryLong("power", 0);
        }
        
        /// <summary>
        /// 获取Int玩家数值
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="attrKey"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> GetIntAttrAsync(string guid, string attrKey)
        {
            return GetIntAttrAsync(RadixHelper.UID(guid), attrKey);
        }

        /// <summary>
        /// 获取Int玩家数值
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="attrKey"></param>
        /// <returns></returns>
        public async ETTask<int> GetIntAttrAsync(long actorId, string attrKey)
        {
            // The string attribute key is first looked up locally to get the numeric id the remote
            // side expects.
            var attrCfg = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
            if (attrCfg == null)
            {
                // An unknown key returns 0 before any network call, so a caller cannot tell a
                // misspelt key from a real value of 0.
                return 0;
            }

            // The remote value comes back as a plain int under "value", with 0 as the fallback.
            // Unlike GetAttrAsync, no scaling is applied, even for attributes whose config is not
            // IsValue.
            return (await SendDist(actorId, (ushort)GameMessage.G2G_ROLE_ATTRIB, MsgArgs.BuildAttrArgs(actorId, attrCfg.Id))).QueryInt("value", 0);
        }
        
        /// <summary>
        /// 获取玩家数值
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="attrKey"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<Fix64> GetAttrAsync(string guid, string attrKey)
        {
            return GetAttrAsync(RadixHelper.UID(guid), attrKey);
        }

        /// <summary>
        /// 获取玩家数值
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="attrKey"></param>
        /// <returns></returns>
        public async ETTask<Fix64> GetAttrAsync(long actorId, string attrKey)
        {
            // Same local lookup as GetIntAttrAsync. An unknown key returns Fix64.Zero without
            // contacting the player's server.
            var attrCfg = PlayerAttrConfigCategory.Instance.GetConfig(attrKey);
            if (attrCfg == null)
            {
                return Fix64.Zero;
            }

            // The reply always carries an integer. The fixed-point conversion happens on the next
            // line and depends on the attribute config.
            var attr = (await SendDist(actorId, (ushort)GameMessage.G2G_ROLE_ATTRIB, MsgArgs.BuildAttrArgs(actorId, attrCfg.Id))).QueryInt("value", 0);
            // IsValue attributes are returned as the raw integer. Others are stored scaled by
            // 10000 and are divided back. For example, a raw 2500 becomes 0.25, and a raw 10000
            // becomes 1.
            return attrCfg.IsValue ? attr : (Fix64)attr / 10000;
        }
        #endregion
        
        #region 排行榜
        /// <summary>
        /// This and the following abstract members are the ranking storage that a subclass
        /// supplies. Every shorter ranking helper in this class forwards to one of them, passing
        /// subType 0 when the caller gives none.
        /// </summary>
        public abstract ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0);

        public abstract ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0);

        public abstract ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0);

        public abstract ETTask<bool> DropAsync(int type, int subType, long rankDate = 0);

        public abstract ETTask<int> CountAsync(int type, int subType, long rankDate = 0);

        public abstract ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0);

        public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0, bool withMember = false);

        public abstract ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false);

        /// <summary>
        /// Balancing takes an explicit rankDate and time with no defaults. The convenience overload
        /// further down keeps that and only fills in subType.
        /// </summary>
        public abstract ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0);

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="guid">唯一标识</param>
        /// <param name="score">数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // The overload without a subtype always targets subType 0, so a caller using a real
            // subtype must use the fuller overload.
            return TryInsertAsync(type, 0, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="guid">唯一标识</param>
        /// <param name="score">数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // The fire-and-forget form starts the async insert with Coroutine and drops the bool,
            // so the caller cannot learn whether the insert happened.
            TryInsertAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="score">数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type,int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Same as the async overload, but the result is dropped. Use the Async version when
            // success matters.
            TryInsertAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Dictionary form: each key is a guid and each value its int score, all inserted under
            // subType 0.
            return TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Fire-and-forget dictionary insert for subType 0. The caller never sees the bool
            // result.
            TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            // Same as the int-score dictionary overload, but with long scores for values beyond
            // int range.
            return TryInsertAsync(type, 0, scores, rankDate, joinTime);
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, subType, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="scores">唯一标识与数值</param>
        /// <param name="rankDate">排行日期</param>
        /// <param name="joinTime">基准时间，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            TryInsertAsync(type, 0, scores, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="guids">唯一标识列表</param>
        /// <param name="scores">数值列表</param>
        /// <param name="joinTimes">基准时间列表，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <param name="rankDate">排行日期</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> TryInsertAsync(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            // List form: guids and scores are passed as two separate lists to the abstract method,
            // together with optional joinTimes. How mismatched lengths are handled depends on that
            // implementation.
            return TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate);
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guids">唯一标识列表</param>
        /// <param name="scores">数值列表</param>
        /// <param name="joinTimes">基准时间列表，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <param name="rankDate">排行日期</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null,  long rankDate = 0)
        {
            // Fire-and-forget list insert. The parameter order here puts joinTimes before
            // rankDate, unlike the single-guid overloads.
            TryInsertAsync(type, subType, guids, scores, joinTimes, rankDate).Coroutine();
        }

        /// <summary>
        /// 尝试插入排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param> 
        /// <param name="guids">唯一标识列表</param>
        /// <param name="scores">数值列表</param>
        /// <param name="joinTimes">基准时间列表，不填则使用当前时间(为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去)</param>
        /// <param name="rankDate">排行日期</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryInsert(int type, IList<string> guids, IList<int> scores, IList<int> joinTimes = null,  long rankDate = 0)
        {
            TryInsertAsync(type, 0, guids, scores, joinTimes, rankDate).Coroutine();
        }

        /// <summary>
        /// 尝试叠加数值到排行榜中某个数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="score">叠加的数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="joinTime">基准时间（为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去）</param>
        /// <returns>当前数值</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<long> TryIncrementAsync(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Returns the value the abstract increment reports back. Here subType is fixed at 0.
            return TryIncrementAsync(type, 0, guid, score, rankDate, joinTime);
        }

        /// <summary>
        /// 尝试叠加数值到排行榜中某个数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="score">叠加的数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="joinTime">基准时间（为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryIncrement(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // The running total that TryIncrementAsync returns is discarded here.
            TryIncrementAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 尝试叠加数值到排行榜中某个数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="score">叠加的数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="joinTime">基准时间（为避免数值一样的情况下的排序问题，可以用时间作为基准-更先排上去）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TryIncrement(int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            TryIncrementAsync(type, subType, guid, score, rankDate, joinTime).Coroutine();
        }

        /// <summary>
        /// 删除指定数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DeleteAsync(int type, string guid, long rankDate = 0)
        {
            // Removes a single guid from subType 0. Use the subtype overload for any other
            // subtype.
            return DeleteAsync(type, 0, guid, rankDate);
        }

        /// <summary>
        /// 删除指定数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Delete(int type, string guid, long rankDate = 0)
        {
            // Fire-and-forget delete. The bool result is discarded.
            DeleteAsync(type, 0, guid, rankDate).Coroutine();
        }

        /// <summary>
        /// 删除指定数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Delete(int type, int subType, string guid, long rankDate = 0)
        {
            DeleteAsync(type, subType, guid, rankDate).Coroutine();
        }

        /// <summary>
        /// 删除整个排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<bool> DropAsync(int type, long rankDate = 0)
        {
            // Drops the whole board for subType 0 and rankDate, not a single entry.
            return DropAsync(type, 0, rankDate);
        }

        /// <summary>
        /// 删除整个排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Drop(int type, long rankDate = 0)
        {
            DropAsync(type, 0, rankDate).Coroutine();
        }

        /// <summary>
        /// 删除整个排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Drop(int type, int subType, long rankDate = 0)
        {
            DropAsync(type, subType, rankDate).Coroutine();
        }

        /// <summary>
        /// 统计数量
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>数量</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> CountAsync(int type, long rankDate = 0)
        {
            // Counts entries only for subType 0. No count helper with a subtype exists apart from
            // the abstract member.
            return CountAsync(type, 0, rankDate);
        }

        /// <summary>
        /// 裁剪排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="capacity">容量</param>
        /// <returns>操作结果</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> TruncateAsync(int type, int capacity, long rankDate = 0)
        {
            // The argument order changes between layers: capacity comes before rankDate here, and
            // the forward call adds subType 0 in front of both.
            return TruncateAsync(type, 0, capacity, rankDate);
        }

        /// <summary>
        /// 裁剪排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="capacity">容量</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Truncate(int type, int subType, int capacity, long rankDate = 0)
        {
            // Fire-and-forget truncate. The int result from the abstract method is discarded.
            TruncateAsync(type, subType, capacity, rankDate).Coroutine();
        }

        /// <summary>
        /// 裁剪排行榜
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="capacity">容量</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Truncate(int type, int capacity, long rankDate = 0)
        {
            TruncateAsync(type, 0, capacity, rankDate).Coroutine();
        }

        /// <summary>
        /// 查询排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="withMember">是否用排行榜记录数据填充信息</param>
        /// <returns>排名数据</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAsync(int type, string guid, long rankDate = 0, bool withMember = false)
        {
            // Looks up a single entry by guid in subType 0. withMember goes through unchanged.
            return QueryAsync(type, 0, guid, rankDate, withMember);
        }

        /// <summary>
        /// 查询排行榜数据序号
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<int> QueryIndexAsync(int type, string guid, long rankDate = 0)
        {
            // Gives the guid's position without the rest of the entry, by going through the entry
            // query below.
            return QueryIndexAsync(type, 0, guid, rankDate);
        }

        /// <summary>
        /// 查询排行榜数据序号
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns></returns>
        public async ETTask<int> QueryIndexAsync(int type, int subType, string guid, long rankDate = 0)
        {
            // The entry is fetched with withMember left false, since only the rank number is read.
            var record = await QueryAsync(type, subType, guid, rankDate);
            // A missing entry gives 0, and ranks start at 1, so 0 means the guid has no entry. For
            // example, a guid in third place returns 3, and an absent guid returns 0.
            return record == null ? 0 : record.Rank;
        }

        /// <summary>
        /// 查询排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rank">排名索引，前1名就是1</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="withMember">是否用排行榜记录数据填充信息</param>
        /// <returns>排名数据</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IRankEntry> QueryAsync(int type, int rank, long rankDate = 0, bool withMember = false)
        {
            // Looks up by rank position instead of guid. Rank 1 is the top entry.
            return QueryAsync(type, 0, rank, rankDate, withMember);
        }

        /// <summary>
        /// 查询排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="from">起始排名</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="withMember">是否用排行榜记录数据填充信息</param>
        /// <returns>排名数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int from, int count, long rankDate = 0, bool withMember = false)
        {
            // from is a rank position, not a zero-based offset, as the top helpers below show by
            // passing 1 for the first place.
            return QueryRangeAsync(type, 0, from, count, rankDate, withMember);
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="from">起始排名</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名数据列表</returns>
        public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int from, int count, long rankDate = 0)
        {
            // The range result is cast with as to RankRecord[]. If the implementation returns any
            // other IEnumerable type, such as a List, this yields null, not an array.
            return await QueryRangeAsync(type, 0, from, count, rankDate) as RankRecord[];
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="from">起始排名</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名数据列表</returns>
        public async ETTask<RankRecord[]> QueryRecordsAsync(int type, int subType, int from, int count, long rankDate = 0)
        {
            // Same cast rule as above, with the caller's subtype. The result is null if the
            // enumerable is not a RankRecord[].
            return await QueryRangeAsync(type, subType, from, count, rankDate) as RankRecord[];
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int count, long rankDate = 0)
        {
            // Starts at rank 1, so count 10 asks for places 1 through 10 of subType 0.
            return QueryRecordsAsync(type, 0, 1, count, rankDate);
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankRecord[]> QueryTopRecordsAsync(int type, int subType, int count, long rankDate = 0)
        {
            // Top-N for a given subtype, starting at rank 1.
            return QueryRecordsAsync(type, subType, 1, count, rankDate);
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="from">起始排名</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录数据列表</returns>
        public async ETTask<RankMember[]> QueryMembersAsync(int type, int from, int count, long rankDate = 0)
        {
            // withMember is set to true so entries come filled with member data. The result is
            // cast to RankMember[], with the same null outcome if it is not an array of that type.
            return await QueryRangeAsync(type, 0, from, count, rankDate, true) as RankMember[];
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="from">起始排名</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名数据列表</returns>
        public async ETTask<RankMember[]> QueryMembersAsync(int type, int subType, int from, int count, long rankDate = 0)
        {
            // Same member-filled range as above with an explicit subtype. The as-cast yields null
            // if the result is not a RankMember[].
            return await QueryRangeAsync(type, subType, from, count, rankDate, true) as RankMember[];
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankMember[]> QueryTopMembersAsync(int type, int count, long rankDate = 0)
        {
            // Member-filled top-N for subType 0: places 1 through count.
            return QueryMembersAsync(type, 0, 1, count, rankDate);
        }

        /// <summary>
        /// 查询排行榜记录
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="count">数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<RankMember[]> QueryTopMembersAsync(int type, int subType, int count, long rankDate = 0)
        {
            // Member-filled top-N for the given subtype, starting at place 1.
            return QueryMembersAsync(type, subType, 1, count, rankDate);
        }


        /// <summary>
        /// 按得分查询排行榜数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="from">起始得分</param>
        /// <param name="to">截止得分</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="withMember">是否用排行榜记录数据填充信息</param>
        /// <returns>排名数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, long from, long to, long rankDate = 0, bool withMember = false)
        {
            // Filters by score range instead of position, in subType 0. The from and to values are
            // scores, not ranks.
            return QueryByScoreAsync(type, 0, from, to, rankDate, withMember);
        }

        /// <summary>
        /// 查询指定排名附近的数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="above">上方数量</param>
        /// <param name="below">下方数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="withMember">是否用排行榜记录数据填充信息</param>
        /// <returns>排名数据列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            // Returns up to above entries before and below entries after the guid, in subType 0.
            // The exact window comes from the abstract implementation.
            return QueryAroundAsync(type, 0, guid, above, below, rankDate, withMember);
        }

        /// <summary>
        /// 查询指定排名附近的数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="above">上方数量</param>
        /// <param name="below">下方数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
        {
            // The Records variant leaves withMember at its default false, so entries carry no
            // member data.
            return QueryAroundAsync(type, subType, guid, above, below, rankDate);
        }

        /// <summary>
        /// 查询指定排名附近的数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="above">上方数量</param>
        /// <param name="below">下方数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryRecordsAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
        {
            // Records variant for subType 0, again without member data.
            return QueryAroundAsync(type, 0, guid, above, below, rankDate);
        }

        /// <summary>
        /// 查询指定排名附近的数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="subType">排行榜子类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="above">上方数量</param>
        /// <param name="below">下方数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
        {
            // The Members variant passes withMember true, so entries are filled with member data.
            // Unlike QueryMembersAsync, the result is not cast to an array.
            return QueryAroundAsync(type, subType, guid, above, below, rankDate, true);
        }

        /// <summary>
        /// 查询指定排名附近的数据
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="guid">唯一标识</param>
        /// <param name="above">上方数量</param>
        /// <param name="below">下方数量</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <returns>排名记录列表</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask<IEnumerable<IRankEntry>> QueryMembersAroundAsync(int type, string guid, int above, int below, long rankDate = 0)
        {
            // Member-filled neighbourhood query for subType 0.
            return QueryAroundAsync(type, 0, guid, above, below, rankDate, true);
        }

        /// <summary>
        /// 写入并裁剪榜单数据， 在这个功能表结束挂载的时候会调用处理，结算的同时也会进行裁剪
        /// </summary>
        /// <param name="type">排行榜类型</param>
        /// <param name="rankDate">排行日期（没有-1）</param>
        /// <param name="time">基准时间</param>
        /// <param name="balanceType">结算类型</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ETTask BalanceRankAsync(int type, long rankDate, long time, int balanceType = 0)
        {
            // Forwards to the abstract balance with subType 0. rankDate and time must be given,
            // and only balanceType has a default.
            return BalanceRankAsync(type, 0, rankDate, time, balanceType);
        }

        #endregion

        #endregion
    }
}
