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

        public static void UnitRebirth(Player player, UnitEns unit, int oldLevel)
        {
            Log.Event("rebirth", $"{player.Guid} unit {unit.UnitId} {unit.IID.UID()} level {oldLevel}->{unit.Level}");
        }
    }
}
