using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 其他玩家的数据（PlayerComponentSystem 的服务器命令）
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// The guid overload converts through RadixHelper.UID, and the result is the reply's "data"
        /// entry.
        /// </summary>
        public static ETTask<DData> GetTeamAsync(string guid, TeamType teamType) => GetTeamAsync(RadixHelper.UID(guid), teamType);

        public static async ETTask<DData> GetTeamAsync(long actorId, TeamType teamType)
            => (await PlayerComponentSystem.CMD_G2G_ROLE_TEAM(PlayerComponent.Instance, MsgArgs.BuildTeamArgs(actorId, teamType))).QueryData("data");
    }
}
