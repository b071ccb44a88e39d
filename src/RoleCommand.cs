/*
 * Base for client command handlers: each subclass reports the message id it serves and turns a
 * player's arguments into a response.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 客户端命令：一个类处理一个消息号
    /// </summary>
    public abstract class RoleCommand
    {
        public abstract ushort GetMsgID();

        public abstract ETTask<DData> ProcessCommand(Player player, DData args);
    }
}
