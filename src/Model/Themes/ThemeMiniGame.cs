/*
 * Stores a seed and, for each of three levels, a daily, total and best score as separate fields;
 * subclasses provide the star configs. Stars are never stored: each query recomputes them by
 * comparing a config's Score with the best score of its Level. Raising MaxScore1..3 is therefore
 * what grants stars, and CheckCanBonus then combines a reached star with the per-id bonus flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 三关小游戏（泡泡龙、跳一跳）：开始时生成校验值，结算记每关今日、累计与最高分；
    /// 各关最高分达到星星配置的分数得星，星数（Step）开放后面的关，每颗星的奖励领一次
    /// </summary>
    public abstract class ThemeMiniGame : Theme
    {
        protected ThemeMiniGame(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// 各关的星星配置
        /// </summary>
        protected abstract IEnumerable<MiniGameLevelConfig> StarConfigs { get; }

        public long Seed { get => this.m_Data.QueryLong("Seed"); set => this.Set("Seed", value); }

        public int DailyScore1 { get => this.m_Data.QueryInt("DailyScore1"); set => this.Set("DailyScore1", value); }
        public int DailyScore2 { get => this.m_Data.QueryInt("DailyScore2"); set => this.Set("DailyScore2", value); }
        public int DailyScore3 { get => this.m_Data.QueryInt("DailyScore3"); set => this.Set("DailyScore3", value); }

        public int TotalScore1 { get => this.m_Data.QueryInt("TotalScore1"); set => this.Set("TotalScore1", value); }
        public int TotalScore2 { get => this.m_Data.QueryInt("TotalScore2"); set => this.Set("TotalScore2", value); }
        public int TotalScore3 { get => this.m_Data.QueryInt("TotalScore3"); set => this.Set("TotalScore3", value); }

        public int MaxScore1 { get => this.m_Data.QueryInt("MaxScore1"); set => this.Set("MaxScore1", value); }
        public int MaxScore2 { get => this.m_Data.QueryInt("MaxScore2"); set => this.Set("MaxScore2", value); }
        public int MaxScore3 { get => this.m_Data.QueryInt("MaxScore3"); set => this.Set("MaxScore3", value); }

        /// <summary>
        /// 已得的星数
        /// </summary>
        public int Step => this.StarConfigs.Count(this.IsStarReached);

        /// <summary>
        /// 这颗星已得到且奖励未领
        /// </summary>
        public bool CheckCanBonus(int id)
        {
            // An unknown id yields false rather than an error.
            MiniGameLevelConfig config = this.StarConfigs.FirstOrDefault(c => c.Id == id);
            return config != null && this.IsStarReached(config) && !this.IsBonused(id);
        }

        private bool IsStarReached(MiniGameLevelConfig config)
        {
            // Only levels 1 to 3 exist; a config with any other Level never counts as reached.
            // E.g. Level 2 with Score 500 is reached once MaxScore2 is 500 or more.
            switch (config.Level)
            {
                case 1: return this.MaxScore1 >= config.Score;
                case 2: return this.MaxScore2 >= config.Score;
                case 3: return this.MaxScore3 >= config.Score;
            }
            return false;
        }
    }
}
