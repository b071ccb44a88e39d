/*
 * Queries another player's figure by actor id (from RadixHelper.UID) and returns an empty DData on
 * failure. GetNameAsync then reads "n" from that empty result.
 */
using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 其他玩家的形象（PlayerComponentSystem.CMD_G2G_QUERY_PALYER）：{n, ic, hf, dist}；不认识的 guid 为空
    /// </summary>
    public static class Figure
    {
        public static async ETTask<DData> GetAsync(string guid)
        {
            DData info = await PlayerComponentSystem.CMD_G2G_QUERY_PALYER(PlayerComponent.Instance, new DData("actor", RadixHelper.UID(guid)));
            return info.IsSuccess() ? info : new DData();
        }

        public static async ETTask<string> GetNameAsync(string guid)
        {
            return (await GetAsync(guid)).QueryString("n");
        }
    }
}
