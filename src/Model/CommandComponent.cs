using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 服务登记的客户端命令：分类与名字
    /// </summary>
    public struct ServiceCommandInfo
    {
        public ushort Category;
        public string Name;
    }

    /// <summary>
    /// 客户端命令与 GM 命令的登记表
    /// </summary>
    public class CommandComponent : SingleComponent<CommandComponent>
    {
        /// <summary>
        /// 消息号 → 命令类的实例（RoleCommand），或按 GameMessage 名字登记的静态处理函数
        /// </summary>
        public readonly Dictionary<ushort, object> Commands = new Dictionary<ushort, object>();

        /// <summary>
        /// 消息号 → 由玩法服务处理的命令
        /// </summary>
        public readonly Dictionary<ushort, ServiceCommandInfo> ServiceCommands = new Dictionary<ushort, ServiceCommandInfo>();

        /// <summary>
        /// 类名 → GM 命令的实例（IGMCommand）
        /// </summary>
        public readonly Dictionary<string, object> GMCommands = new Dictionary<string, object>();
    }
}
