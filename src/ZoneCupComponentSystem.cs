/*
 * Starts a new cup period by calling Sync for each player in PlayerComponent, passing its role and
 * whether it is connected; nothing inside is awaited.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 大区杯赛（ZoneCupComponent 即 CupMatchComponent）
    /// </summary>
    public static class ZoneCupComponentSystem
    {
        /// <summary>
        /// 杯赛重开一期：按现在的段位重新同步各角色的段位与报名资格
        /// </summary>
        public static async ETTask Reset(CupMatchComponent self)
        {
            foreach (Player player in PlayerComponent.Instance.Players.Values)
            {
                self.Sync(player.Role, player.IsConnected);
            }
        }
    }
}
