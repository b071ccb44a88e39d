/*
 * Supplies ThemeMiniGame with this game's level configs and adds a total play counter kept for the
 * whole event.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 跳一跳：JoinTimesAll 为活动期间的总次数
    /// </summary>
    public class ThemeJumpMapGame : ThemeMiniGame
    {
        public ThemeJumpMapGame(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// Every value of the category is treated as one star config for this game.
        /// </summary>
        protected override IEnumerable<MiniGameLevelConfig> StarConfigs => JumpMapGameLevelConfigCategory.Instance.Values;

        public int JoinTimesAll { get => this.m_Data.QueryInt("JoinTimesAll"); set => this.Set("JoinTimesAll", value); }
    }
}
