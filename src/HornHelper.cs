/*
 * Decides whether a draw or growth result is announced on the marquee and who receives it: the
 * quality checks select the result, and every Match method reduces to CanSee.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 跑马灯的判定：什么结果值得播、播给谁
    /// </summary>
    public static class HornHelper
    {
        /// <summary>
        /// 能看全服跑马灯的解锁
        /// </summary>
        public const int HornUnlock = 12;

        /// <summary>
        /// 召唤结果：橙色及以上播全服，紫色只播给自己，其余不播
        /// </summary>
        public static HornTargetType GetDrawHornObjectType(int card, int quality)
        {
            // A card of 0 or less means nothing was drawn, so nothing is announced whatever the
            // quality.
            if (card <= 0)
            {
                return HornTargetType.None;
            }
            if (quality >= (int)Quality.Orange)
            {
                return HornTargetType.Dist;
            }
            // Any quality below Orange other than Purple returns None.
            return quality == (int)Quality.Purple ? HornTargetType.Self : HornTargetType.None;
        }

        /// <summary>
        /// The unitQuality argument, like quality in the other Match methods, is not used; only the
        /// receiving player's state matters.
        /// </summary>
        public static bool MatchHeroDrawHorn(Player player, UnitQuality unitQuality) => CanSee(player);

        public static bool CheckHeroGrowHorn(int quality) => quality >= (int)Quality.Orange;

        public static bool MatchHeroGrowHorn(Player player, int quality) => CanSee(player);

        public static bool CheckShapeDrawHorn(int quality) => quality >= (int)Quality.Orange;

        public static bool MatchShapeDrawHorn(Player player, int quality) => CanSee(player);

        public static bool CheckRemnantDrawHorn(int quality) => quality >= (int)Quality.Orange;

        public static bool MatchRemnantDrawHorn(Player player, int quality) => CanSee(player);

        /// <summary>
        /// 在线且已解锁全服跑马灯的玩家才收到
        /// </summary>
        private static bool CanSee(Player player)
        {
            return player.IsConnected && player.IsUnlock(HornUnlock);
        }
    }
}
