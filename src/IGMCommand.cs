/*
 * Base for GM commands: each command must implement Handle for a player, and may override the
 * dist, zone and area parts, which otherwise reply Server_Command_Missing at once.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// GM 命令：按类名调用
    /// </summary>
    public abstract class IGMCommand
    {
        public abstract ETTask<DData> Handle(Player player, DData args);

        /// <summary>
        /// 区组服、大区服、区域服（某服务）上的部分；命令没有该部分时回复命令缺失
        /// </summary>
        public virtual ETTask<DData> ProcessDist(DData args) => ETTask<DData>.FromResult(ResponseUtil.CommonError("Server_Command_Missing"));

        public virtual ETTask<DData> ProcessZone(DData args) => ETTask<DData>.FromResult(ResponseUtil.CommonError("Server_Command_Missing"));

        /// <summary>
        /// The area part also receives the service config it runs for.
        /// </summary>
        public virtual ETTask<DData> ProcessArea(PlayServiceConfig service, DData args) => ETTask<DData>.FromResult(ResponseUtil.CommonError("Server_Command_Missing"));
    }
}
