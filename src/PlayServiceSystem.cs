/*
 * Creates and wires the play service proxies in this process. On the game side,
 * PlayServiceComponent.Awake builds each configured proxy, registers its server commands, and then
 * loads and starts the proxies one after another. The area side does the same, and also registers
 * session handlers that route area requests and relay requests to proxies by service id. A relay
 * reaches a proxy only when the target dist is this process's own DistId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Forwards the framework's awake callback to the matching Awake extension method below.
    /// </summary>
    [ObjectSystem]
    public class PlayServiceAwakeSystem : AwakeSystem<PlayServiceComponent>
    {
        public override void Awake(PlayServiceComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class AreaPlayServiceAwakeSystem : AwakeSystem<AreaPlayServiceComponent>
    {
        public override void Awake(AreaPlayServiceComponent self)
        {
            self.Awake();
        }
    }

    /// <summary>
    /// 玩法服务：创建代理（区域服一侧为 AreaPlayServiceProxy 的子类，其余为游戏服一侧），
    /// 在本进程内收发区域服消息与转发
    /// </summary>
    public static class PlayServiceSystem
    {
        /// <summary>
        /// ServerCommandAttribute is a non-public type nested in APlayServiceProxy, so it is looked
        /// up by name through reflection, and RegisterServerCommands reads its MsgId field the same
        /// way.
        /// </summary>
        private static readonly Type s_ServerCommand = typeof(APlayServiceProxy).GetNestedType("ServerCommandAttribute", BindingFlags.NonPublic);

        public static void Awake(this PlayServiceComponent self)
        {
            self.Proxies.Clear();
            self.Categories.Clear();
            foreach ((Type type, PlayServiceConfig config) in FindProxies(false))
            {
                IPlayServiceProxy proxy = (IPlayServiceProxy)Activator.CreateInstance(type);
                // Registering holds the proxy only while its Initialize call runs and is null
                // again afterward; the area-side Awake has no such field.
                self.Registering = proxy;
                proxy.Initialize(config);
                self.Registering = null;
                // Keyed by config id, so a later entry with the same id replaces an earlier proxy.
                self.Proxies[config.Id] = proxy;
            }
            // Commands are registered before loading starts, and StartAsync runs as an unawaited
            // coroutine, so Awake does not wait for the proxies to load.
            RegisterServerCommands(self.Proxies.Values);
            StartAsync(self.Proxies.Values).Coroutine();
        }

        public static void Awake(this AreaPlayServiceComponent self)
        {
            self.Proxies.Clear();
            self.Services.Clear();
            foreach ((Type type, PlayServiceConfig config) in FindProxies(true))
            {
                IPlayServiceProxy proxy = (IPlayServiceProxy)Activator.CreateInstance(type);
                proxy.Initialize(config);
                self.Proxies[config.Id] = proxy;
            }
            RegisterServerCommands(self.Proxies.Values);
            // The request handlers serialize the proxy's DData reply into an InnerResponse, while
            // the message variants take the same path and return null.
            Session.Register<AreaServiceRequest>(async (session, request) =>
                new InnerResponse { Data = (await InvokeAreaAsync(request.Service, request.MsgId, DData.FromBytes(request.Data))).ToBytes() });
            Session.Register<AreaServiceMessage>(async (session, message) =>
            {
                await InvokeAreaAsync(message.Service, message.MsgId, DData.FromBytes(message.Data));
                return null;
            });
            // The relay handlers pass the target dist and the dist to skip straight through to
            // RelayAsync.
            Session.Register<AreaServiceRelayRequest>(async (session, request) =>
                new InnerResponse { Data = (await RelayAsync(request.DistId, request.Skip, request.Service, request.MsgId, DData.FromBytes(request.Data))).ToBytes() });
            Session.Register<AreaServiceRelayMessage>(async (session, message) =>
            {
                await RelayAsync(message.DistId, message.Skip, message.Service, message.MsgId, DData.FromBytes(message.Data));
                return null;
            });
            StartAsync(self.Proxies.Values).Coroutine();
        }

        /// <summary>
        /// 找出一侧的代理类（区域服一侧派生自 AreaPlayServiceProxy）及其服务配置，按服务编号排序；没有配置的服务不创建
        /// </summary>
        private static List<(Type, PlayServiceConfig)> FindProxies(bool area)
        {
            List<(Type, PlayServiceConfig)> result = new List<(Type, PlayServiceConfig)>();
            // Every subclass of APlayServiceProxy is considered: the area side takes those
            // assignable to AreaPlayServiceProxy, and the other side takes the rest.
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(APlayServiceProxy)))
            {
                if (typeof(AreaPlayServiceProxy).IsAssignableFrom(type) != area)
                {
                    continue;
                }
                // A class may carry several PlayServiceProxy attributes, and it becomes one entry,
                // and later one instance, for each configured id.
                foreach (PlayServiceProxyAttribute attr in type.GetCustomAttributes<PlayServiceProxyAttribute>(false))
                {
                    PlayServiceConfig config = PlayServiceConfigCategory.Instance.Get(attr.Id);
                    if (config == null)
                    {
                        Log.Warning($"玩法服务{attr.Id}({type.Name})没有配置");
                        continue;
                    }
                    result.Add((type, config));
                }
            }
            // Sorting by id fixes the order in which the proxies are created and started.
            return result.OrderBy(p => p.Item2.Id).ToList();
        }

        /// <summary>
        /// 把代理的服务器命令登记为本进程的服务器间命令；同一命令由编号最小的服务处理
        /// </summary>
        private static void RegisterServerCommands(IEnumerable<IPlayServiceProxy> proxies)
        {
            // A message id already in registered is skipped, so only the first proxy enumerated
            // that declares it gets the command.
            HashSet<ushort> registered = new HashSet<ushort>();
            foreach (IPlayServiceProxy proxy in proxies)
            {
                foreach (MethodInfo method in proxy.GetType().GetMethods(Reflection.BindingPublicInvoker))
                {
                    Attribute attr = method.GetCustomAttribute(s_ServerCommand);
                    if (attr == null)
                    {
                        continue;
                    }
                    // msgId is a new local for each method, so every registered lambda captures
                    // its own id along with the proxy of that iteration.
                    ushort msgId = (ushort)s_ServerCommand.GetField("MsgId").GetValue(attr);
                    if (registered.Add(msgId))
                    {
                        InnerCommand.Register(msgId, args => proxy.Invoke(msgId, args));
                    }
                }
            }
        }

        private static async ETVoid StartAsync(IEnumerable<IPlayServiceProxy> proxies)
        {
            // Iterates over a copied list, and each proxy is loaded and then started before the
            // next one begins.
            foreach (IPlayServiceProxy proxy in proxies.ToList())
            {
                await proxy.LoadAsync();
                proxy.Start();
            }
        }

        /// <summary>
        /// 重载：各代理重新读取配置
        /// </summary>
        public static void Load(this PlayServiceComponent self)
        {
            foreach (IPlayServiceProxy proxy in self.Proxies.Values)
            {
                proxy.Reload();
            }
        }

        /// <summary>
        /// Resets the proxy with the given id; an unknown id does nothing.
        /// </summary>
        public static async ETTask ResetAsync(PlayServiceComponent self, int id)
        {
            if (self.Proxies.TryGetValue(id, out IPlayServiceProxy proxy))
            {
                await proxy.ResetAsync();
            }
        }

        public static async ETTask ResetAsync(AreaPlayServiceComponent self, int id)
        {
            if (self.Proxies.TryGetValue(id, out IPlayServiceProxy proxy))
            {
                await proxy.ResetAsync();
            }
        }

        public static IPlayServiceProxy GetHandler(this PlayServiceComponent self, int id)
        {
            return self.Proxies.TryGetValue(id, out IPlayServiceProxy proxy) ? proxy : null;
        }

        /// <summary>
        /// 区域服上服务的数据，第一次取时创建
        /// </summary>
        public static T GetOrNewService<T>(AreaPlayServiceComponent self, int id) where T : class, IPlayService, new()
        {
            // The service object is created once per id, so a later call with a different T for
            // the same id fails at the cast.
            if (!self.Services.TryGetValue(id, out IPlayService service))
            {
                self.Services[id] = service = new T();
            }
            return (T)service;
        }

        /// <summary>
        /// 区域服收到发给某服务的消息
        /// </summary>
        private static async ETTask<DData> InvokeAreaAsync(int service, ushort msgId, DData args)
        {
            AreaPlayServiceComponent self = AreaPlayServiceComponent.Instance;
            // When there is no area component or no proxy for the service, it answers with the
            // Server_Command_Missing error instead of throwing.
            if (self == null || !self.Proxies.TryGetValue(service, out IPlayServiceProxy proxy))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            return await proxy.Invoke(msgId, args);
        }

        /// <summary>
        /// 区域服把消息转发给加入服务的区组（distId 为 0 时发给全部，跳过 skip），由区组上同一服务的代理处理；
        /// 全部转发时回复 {result: {区组: 回复}}
        /// </summary>
        public static async ETTask<DData> RelayAsync(int distId, int skip, int service, ushort msgId, DData args)
        {
            PlayServiceConfig config = PlayServiceConfigCategory.Instance.Get(service);
            if (config == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }
            // A nonzero distId goes straight to that dist and returns its reply as it is, without
            // the result wrapper and ignoring skip.
            if (distId != 0)
            {
                return await InvokeDistAsync(distId, service, msgId, args);
            }
            Dictionary<int, DData> result = new Dictionary<int, DData>();
            // Dists are called one after another, each awaited before the next; Dists {1,2,3} with
            // skip 2 gives {1: reply, 3: reply}.
            foreach (int dist in config.Dists)
            {
                if (dist != skip)
                {
                    result[dist] = await InvokeDistAsync(dist, service, msgId, args);
                }
            }
            return new DData("result", result);
        }

        /// <summary>
        /// 区组上的服务处理消息；本进程只有本区组（App.DistId）的游戏服
        /// </summary>
        private static async ETTask<DData> InvokeDistAsync(int distId, int service, ushort msgId, DData args)
        {
            // Any dist other than App.DistId, or a missing game-side component or proxy, logs an
            // error and answers Server_Connect_Fail.
            IPlayServiceProxy proxy = distId == App.DistId ? PlayServiceComponent.Instance?.GetHandler(service) : null;
            if (proxy == null)
            {
                Log.Error($"区组{distId}没有服务{service}，消息{msgId}未送达");
                return ResponseUtil.CommonError("Server_Connect_Fail");
            }
            return await proxy.Invoke(msgId, args);
        }
    }
}
