/*
 * Base row and category for mini-game stars. Each row ties a level to a score threshold, and
 * GetConfigs returns the stars of one level.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 小游戏的星星：第 Level 关最高分达到 Score 得到这颗星，可领 Items（物品 id 与数量成对）
    /// </summary>
    public abstract class MiniGameLevelConfig : ThemeConfig
    {
        public int Level { get; set; }

        public int Score { get; set; }
    }

    public abstract class MiniGameLevelConfigCategory<TSelf, T> : ConfigCategory<TSelf, T> where TSelf : MiniGameLevelConfigCategory<TSelf, T>, new() where T : MiniGameLevelConfig
    {
        /// <summary>
        /// Filters by Level and orders by Id, returning a new list on each call. The list is empty
        /// when the level has no rows.
        /// </summary>
        public List<T> GetConfigs(int level) => this.Values.Where(c => c.Level == level).OrderBy(c => c.Id).ToList();
    }
}
