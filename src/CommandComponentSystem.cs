/*
 * Builds the command tables when the component awakes, and dispatches client and GM commands
 * through them. Awake creates one instance of each RoleCommand and GM command type.
 * RegisterHandlers then scans static classes for public static methods named after GameMessage
 * members and wraps each in a delegate that resolves its arguments by parameter type. HandleAsync
 * looks first in Commands, then in ServiceCommands through a play-service proxy, and answers
 * unknown ids with Server_Command_Missing.
 */
using System;
using System.Linq;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class CommandComponentAwakeSystem : AwakeSystem<CommandComponent>
    {
        public override void Awake(CommandComponent self)
        {
            self.Awake();
        }
    }

    public static class CommandComponentSystem
    {
        /// <summary>
        /// 找出所有命令类与 GM 命令类
        /// </summary>
        public static void Awake(this CommandComponent self)
        {
            // Clearing first lets Awake run again without Add throwing on keys that already exist.
            self.Commands.Clear();
            self.GMCommands.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(RoleCommand)))
            {
                RoleCommand command = (RoleCommand)Activator.CreateInstance(type);
                // Add throws if two command classes return the same message id.
                self.Commands.Add(command.GetMsgID(), command);
            }
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(IGMCommand)))
            {
                self.GMCommands.Add(type.Name, Activator.CreateInstance(type));
            }
            // Runs after the command classes are added, so a static handler for the same message
            // id replaces its command class through the indexer.
            self.RegisterHandlers();
        }

        /// <summary>
        /// 登记与 GameMessage 成员同名的静态处理函数：参数含 Player 或 Role 的是客户端命令，其余是服务器消息
        /// </summary>
        private static void RegisterHandlers(this CommandComponent self)
        {
            // IsAbstract together with IsSealed selects static classes. Same-named methods,
            // whether overloads or in different classes, share one lookup key, and only the first
            // is used.
            ILookup<string, MethodInfo> methods = Game.EventSystem.GetTypes().Where(t => t.IsAbstract && t.IsSealed)
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)).ToLookup(m => m.Name);
            foreach (GameMessage message in Enum.GetValues(typeof(GameMessage)))
            {
                MethodInfo method = methods[message.ToString()].FirstOrDefault();
                if (method == null)
                {
                    continue;
                }
                // Each parameter's getter is worked out once at registration, not on every call.
                Func<Player, DData, object>[] getters = method.GetParameters().Select(p => GetArgument(p.ParameterType)).ToArray();
                Func<Player, DData, ETTask<DData>> handler = async (player, args) =>
                {
                    object result = method.Invoke(null, getters.Select(get => get(player, args)).ToArray());
                    // A method that returns ETTask<DData> supplies the reply. Any other return
                    // value is awaited as an ETTask and answered with success.
                    if (result is ETTask<DData> reply)
                    {
                        return await reply;
                    }
                    await (ETTask)result;
                    return ResponseUtil.Success;
                };
                // Methods that take a Player or Role become client commands. The rest are
                // registered as inner commands, which call the handler with a null player.
                if (method.GetParameters().Any(p => p.ParameterType == typeof(Player) || p.ParameterType == typeof(Role)))
                {
                    self.Commands[(ushort)message] = handler;
                }
                else
                {
                    InnerCommand.Register((ushort)message, args => handler(null, args));
                }
            }
        }

        /// <summary>
        /// 处理函数的参数：玩家、角色、参数、单例组件（如 ThemeComponent），或角色名下该类型的数据（如挑战副本）
        /// </summary>
        private static Func<Player, DData, object> GetArgument(Type type)
        {
            if (type == typeof(Player))
            {
                return (player, args) => player;
            }
            if (type == typeof(Role))
            {
                return (player, args) => player.Role;
            }
            if (type == typeof(DData))
            {
                return (player, args) => args;
            }
            // FlattenHierarchy also finds a public static Instance property declared on a base
            // type.
            PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (instance != null)
            {
                return (player, args) => instance.GetValue(null);
            }
            // Otherwise the type must match the type of some Role property. First throws during
            // registration if none does.
            PropertyInfo data = typeof(Role).GetProperties().First(p => p.PropertyType == type);
            return (player, args) => data.GetValue(player.Role);
        }

        /// <summary>
        /// 执行玩家的客户端命令：命令类，或登记了该命令的玩法服务
        /// </summary>
        public static async ETTask<DData> HandleAsync(this CommandComponent self, Player player, ushort msgId, DData args)
        {
            if (self.Commands.TryGetValue(msgId, out object command))
            {
                if (command is Func<Player, DData, ETTask<DData>> handler)
                {
                    return await handler(player, args);
                }
                // An entry that is not a handler delegate is treated as a RoleCommand.
                return await ((RoleCommand)command).ProcessCommand(player, args);
            }
            if (self.ServiceCommands.TryGetValue(msgId, out ServiceCommandInfo info))
            {
                // Without a play-service component or a handler for this category, the call falls
                // through to the missing-command error.
                IPlayServiceProxy proxy = PlayServiceComponent.Instance?.GetHandler(player.Role, info.Category);
                if (proxy != null)
                {
                    return await proxy.Invoke(msgId, player.Role, args);
                }
            }
            return ResponseUtil.CommonError("Server_Command_Missing");
        }

        /// <summary>
        /// 执行 GM 命令
        /// </summary>
        public static async ETTask<DData> HandleGMAsync(this CommandComponent self, Player player, string name, DData args)
        {
            // GM commands are keyed by class name, so name must match the type name exactly.
            if (!self.GMCommands.TryGetValue(name, out object command))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            return await ((IGMCommand)command).Handle(player, args);
        }
    }
}
