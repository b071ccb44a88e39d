/*
 * A push handler supplies the Name it is found by and an async Run for a role.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 推送给角色的服务器消息（G2G_PLAYER_PUSH）的处理者，按 Name 找到
    /// </summary>
    public abstract class IPushHandler
    {
        public abstract string Name { get; }

        public abstract ETTask Run(Role role, DData args);
    }
}
