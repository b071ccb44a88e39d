using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 其他玩家的数据（PlayerComponentSystem 的服务器命令）
    /// </summary>
    public static class Player
    {
        public static async ETTask<DData> GetTeamAsync(string guid, TeamType teamType)
            => (await PlayerComponentSystem.CMD_G2G_ROLE_TEAM(PlayerComponent.Instance, MsgArgs.BuildTeamArgs(RadixHelper.UID(guid), teamType))).QueryData("data");
    }
}
