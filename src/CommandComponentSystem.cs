using System;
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
            self.Commands.Clear();
            self.GMCommands.Clear();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(RoleCommand)))
            {
                RoleCommand command = (RoleCommand)Activator.CreateInstance(type);
                self.Commands.Add(command.GetMsgID(), command);
            }
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(IGMCommand)))
            {
                self.GMCommands.Add(type.Name, Activator.CreateInstance(type));
            }
        }

        /// <summary>
        /// 执行玩家的客户端命令：命令类，或登记了该命令的玩法服务
        /// </summary>
        public static async ETTask<DData> HandleAsync(this CommandComponent self, Player player, ushort msgId, DData args)
        {
            if (self.Commands.TryGetValue(msgId, out object command))
            {
                return await ((RoleCommand)command).ProcessCommand(player, args);
            }
            if (self.ServiceCommands.TryGetValue(msgId, out ServiceCommandInfo info))
            {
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
            if (!self.GMCommands.TryGetValue(name, out object command))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            return await ((IGMCommand)command).Handle(player, args);
        }
    }
}
