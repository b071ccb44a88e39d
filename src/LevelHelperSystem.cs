/*
 * Reads level counts, level rewards and enemy teams from the level bonus, level and team config
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class LevelHelperSystem
    {
        /// <summary>
        /// 主线第 chapter 章第 level 关之前共有多少关（include 时连同这一关）
        /// </summary>
        public static int GetTotalLevelCount(this LevelHelper self, int chapter, int level, bool include)
        {
            return LevelBonusConfigCategory.Instance.GetMainLevelCount(chapter, level, include);
        }

        /// <summary>
        /// 类型为 levelType 的关卡已没有第 level 层（全部通过）
        /// </summary>
        public static bool IsFinishLv(this LevelHelper self, int levelType, int level)
        {
            // A level counts as finished when it has no bonus row, so with 10 configured levels,
            // level 11 returns true, as does any other level missing from the table.
            return LevelBonusConfigCategory.Instance.GetConfig(levelType, level) == null;
        }

        /// <summary>
        /// 类型为 levelType 的关卡第 level 层的奖励
        /// </summary>
        public static LevelBonusConfig GetLevelBouns(this LevelHelper self, LevelType levelType, int level)
        {
            return LevelBonusConfigCategory.Instance.GetConfig((int)levelType, level);
        }

        /// <summary>
        /// 主线第 chapter 章的关卡数
        /// </summary>
        public static int GetLevelNum(this LevelHelper self, int chapter)
        {
            // Counts main-line bonus rows whose chapter matches; an unknown chapter gives 0.
            return LevelBonusConfigCategory.Instance.Values.Count(c => c.Type == (int)LevelType.Main && c.Chapter == chapter);
        }

        public static LevelConfig GetLevel(this LevelHelper self, int chapter, int level)
        {
            return LevelConfigCategory.Instance.GetLevel(chapter, level);
        }

        /// <summary>
        /// 关卡的敌方队伍（战斗参数 eteam）：配置队伍的槽位单位与城堡
        /// </summary>
        public static DData GetLevelTeam(this LevelHelper self, LevelConfig config)
        {
            // Converts the configured team into slot data; when that gives null the level has no
            // enemy team and null is returned.
            List<DData> slots = BattleHelper.ExchangeDb(TeamConfigCategory.Instance.Get(config.Team));
            // Wrapped as {team: {SlotInfos: [...]}}, the shape the battle reads as eteam.
            return slots == null ? null : new DData("team", new DData("SlotInfos", slots));
        }
    }
}
