/*
 * Holds the flappy mini-game's per-round seed and its daily, total and best scores, each read from
 * and written to one key of the theme's data with no further logic.
 */
namespace ETModel
{
    /// <summary>
    /// 美味飞鸟小游戏：Seed 为本局的标识
    /// </summary>
    public class YummyFlappy : Theme
    {
        public YummyFlappy(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public long Seed { get => this.m_Data.QueryLong("Seed"); set => this.Set("Seed", value); }

        public int DailyScore { get => this.m_Data.QueryInt("DailyScore"); set => this.Set("DailyScore", value); }

        public int TotalScore { get => this.m_Data.QueryInt("TotalScore"); set => this.Set("TotalScore", value); }

        public int MaxScore { get => this.m_Data.QueryInt("MaxScore"); set => this.Set("MaxScore", value); }
    }
}
