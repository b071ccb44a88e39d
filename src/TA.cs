/*
 * Sends analytics events for gameplay actions. Awake and Load both store the component in a static
 * field. Every Log method goes through Track, which drops the event while that component is
 * missing or disposed. Each Log method passes its properties as alternating name and value
 * arguments, keyed by a player's or role's Guid.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 数据分析事件：转给 ThinkingData SDK，组件未创建时不发
    /// </summary>
    public static class TA
    {
        /// <summary>
        /// This field is shared by all calls, set by either lifecycle hook, and never cleared here.
        /// </summary>
        private static ThinkingDataComponent s_Component;

        public static void Awake(ThinkingDataComponent self)
        {
            s_Component = self;
        }

        public static void Load(ThinkingDataComponent self)
        {
            s_Component = self;
        }

        /// <summary>
        /// keyValues alternates names and values, and each name must be a string or the cast
        /// throws.
        /// </summary>
        private static void Track(string guid, string eventName, params object[] keyValues)
        {
            if (s_Component == null || s_Component.IsDisposed)
            {
                return;
            }
            Dictionary<string, object> properties = new Dictionary<string, object>(keyValues.Length / 2);
            // A trailing name without a value is ignored, so five items give two properties; a
            // repeated name keeps the last value.
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                properties[(string)keyValues[i]] = keyValues[i + 1];
            }
            TDAnalyticsAPIXAPI.Track(guid, eventName, properties);
        }

        public static void LogDraw(Player player, string drawId, int camp, int times, int[] wishCards, int index, int card, bool isGuard, int drawTimes, int normalTimes, bool isFree)
        {
            // Wish cards are joined with commas, so {3, 7} becomes "3,7", and null sends an empty
            // string.
            Track(player.Guid, "draw", "draw_id", drawId, "camp", camp, "times", times, "wish", wishCards == null ? "" : string.Join(",", wishCards),
                "index", index, "card", card, "guard", isGuard, "draw_times", drawTimes, "normal_times", normalTimes, "free", isFree);
        }

        /// <summary>
        /// 挑战副本：关卡状态（ChallengeDungeonState）、章*10+关、战斗阶段、次数
        /// </summary>
        public static void LogChallengeDungeon(Role role, int state, int level, BattleState battleState, int times)
        {
            // The battle state is sent as its enum name, not as a number.
            Track(role.Guid, "challenge_dungeon", "state", state, "level", level, "battle_state", battleState.ToString(), "times", times);
        }

        public static void LogRelicUpgrade(RelicEns relic)
        {
            // The event is keyed by the relic's Domain Guid, since no player is passed in.
            Track(relic.Domain.Guid, "relic_upgrade", "relic", relic.ClassId, "level", relic.Level);
        }

        /// <summary>
        /// 活动 Boss：500 挑战，501 扫荡
        /// </summary>
        public static void LogThemeBoss(Role role, IThemeHandler handler, int eventId, DData data = null)
        {
            // Null data is sent as an empty string.
            Track(role.Guid, "theme_boss", "theme", handler.ID, "event", eventId, "data", data?.ToJson() ?? "");
        }

        public static void LogShapeDraw(Role role, int times, bool isDiamond, bool isGuard)
        {
            Track(role.Guid, "shape_draw", "times", times, "diamond", isDiamond, "guard", isGuard);
        }

        public static void LogPart(Role role, int action, int partType, int unitId, string iid, int num)
        {
            Track(role.Guid, "part", "action", action, "part_type", partType, "unit", unitId, "iid", iid, "num", num);
        }

        public static void LogHandBook2(Player player, int id)
        {
            Track(player.Guid, "handbook", "id", id);
        }

        public static void LogEquipUp(Player player, UnitEns unit, EquipEns equip, EquipType equipType)
        {
            // A null unit is reported as unit 0, and the equipment type is sent as its int value.
            Track(player.Guid, "equip_up", "unit", unit?.UnitId ?? 0, "equip", equip.ClassId, "iid", equip.IID, "type", (int)equipType);
        }

        public static void LogEquipOff(Player player, UnitEns unit, EquipEns equip, EquipType equipType)
        {
            Track(player.Guid, "equip_off", "unit", unit?.UnitId ?? 0, "equip", equip.ClassId, "iid", equip.IID, "type", (int)equipType);
        }

        public static void LogEquipDecompose(Player player, EquipEns equip)
        {
            // The stack amount is sent under "num".
            Track(player.Guid, "equip_decompose", "equip", equip.ClassId, "iid", equip.IID, "num", equip.Amount, "level", equip.Level);
        }

        public static void LogEquipOper(Player player, EquipEns equip, EquipOperType operType, int before, int after)
        {
            // The operation type is sent as its name, alongside the values before and after.
            Track(player.Guid, "equip_oper", "equip", equip.ClassId, "iid", equip.IID, "oper", operType.ToString(), "before", before, "after", after);
        }

        public static void LogHolyItemRollback(Player player, int unitId, int level)
        {
            Track(player.Guid, "holy_item_rollback", "unit", unitId, "level", level);
        }

        public static void LogUnitAwakenReset(Player player, UnitEns unit, int awaken)
        {
            Track(player.Guid, "unit_awaken_reset", "unit", unit.UnitId, "iid", unit.IID, "awaken", awaken);
        }

        public static void LogTreasureOpen(Player player, int boxId, int amount)
        {
            Track(player.Guid, "treasure_open", "box", boxId, "num", amount);
        }

        public static void LogUnlock(Player player, int unlockKind, string name)
        {
            Track(player.Guid, "unlock", "kind", unlockKind, "name", name);
        }

        public static void LogTheme(Player player, int themeId, int no)
        {
            // This is recorded under the event name theme_charge.
            Track(player.Guid, "theme_charge", "theme", themeId, "no", no);
        }

        /// <summary>
        /// 神之陨落的战斗结果：赛季、推送前后的状态
        /// </summary>
        public static void LogGodFallBattle(Player player, int eventId, string season, DData before, DData after)
        {
            // Both snapshots are serialised to JSON.
            Track(player.Guid, "god_fall_battle", "event", eventId, "season", season, "before", before.ToJson(), "after", after.ToJson());
        }

        /// <summary>
        /// 训练营：1 开始训练，2 抢夺，4 结束训练，5 打机器人
        /// </summary>
        public static void LogCastleTrialCamp(Player player, int action, bool isNormal, bool isWin, DData extra, DData details, DData enemy, DData other)
        {
            // Each optional DData is sent as JSON, or as an empty string when it is null.
            Track(player.Guid, "castle_train_camp", "action", action, "normal", isNormal, "win", isWin, "extra", extra?.ToJson() ?? "",
                "details", details?.ToJson() ?? "", "enemy", enemy?.ToJson() ?? "", "other", other?.ToJson() ?? "");
        }
    }
}
