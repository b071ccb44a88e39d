/*
 * Starts a new period by clearing the component's god list. When clear is set, it also zeroes the
 * god value of each player held in the player component.
 */
using ETModel;

namespace ETHotfix
{
    public static class CastlePeakSystem
    {
        /// <summary>
        /// 重开一期：清空本期神位；clear 时角色已得的神位也清掉
        /// </summary>
        public static void Reset(CastlePeakComponent self, bool clear)
        {
            self.Gods.Clear();
            if (!clear)
            {
                return;
            }
            foreach (Player player in PlayerComponent.Instance.Players.Values)
            {
                player.Role.CastlePeakInfo.God = 0;
            }
        }
    }
}
