/*
 * Writes business event logs for castle level-ups, theme gifts and unit rebirth, each under its
 * own event name with the player guid first.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色成长的业务日志
    /// </summary>
    public static class LogUtil
    {
        public static void CastleLevelUp(Player player, int before, int after)
        {
            Log.Event("castle", $"{player.Guid} level {before}->{after}");
        }

        /// <summary>
        /// 主题活动礼包到账（isFree 为免费领取，isMail 为经邮件发放）
        /// </summary>
        public static void LogTheme(Player player, int themeId, int no, bool isFree, bool isMail)
        {
            Log.Event("theme", $"{player.Guid} theme {themeId} gift {no} free {isFree} mail {isMail}");
        }

        public static void UnitRebirth(Player player, UnitEns unit, int oldLevel)
        {
            // Logs UnitId, the UID of the unit's IID, and its level before and after.
            Log.Event("rebirth", $"{player.Guid} unit {unit.UnitId} {unit.IID.UID()} level {oldLevel}->{unit.Level}");
        }
    }
}
