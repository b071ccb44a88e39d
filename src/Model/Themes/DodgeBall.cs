/*
 * Dodgeball state kept in theme data: a per-round seed and hero index, plus daily, total and best
 * scores and a long rank score. Each getter reads m_Data directly and each setter goes through
 * Set.
 */
namespace ETModel
{
    /// <summary>
    /// 躲避球小游戏：JoinTimes 为今日次数，TotalTimes 为完成新手引导后的总次数
    /// </summary>
    public class DodgeBall : Theme
    {
        public DodgeBall(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// Missing keys read as 0, so a fresh entity starts with no rounds, no seed and hero index
        /// 0.
        /// </summary>
        public int TotalTimes { get => this.m_Data.QueryInt("TotalTimes"); set => this.Set("TotalTimes", value); }

        /// <summary>
        /// 本局的校验值（开始时生成，结算时核对并清零）
        /// </summary>
        public long Seed { get => this.m_Data.QueryLong("Seed"); set => this.Set("Seed", value); }

        /// <summary>
        /// 本局选的英雄（CommonConfig.DodgeBallHero 的下标）
        /// </summary>
        public int UnitNo { get => this.m_Data.QueryInt("UnitNo"); set => this.Set("UnitNo", value); }

        public int DailyScore { get => this.m_Data.QueryInt("DailyScore"); set => this.Set("DailyScore", value); }

        public int TotalScore { get => this.m_Data.QueryInt("TotalScore"); set => this.Set("TotalScore", value); }

        public int MaxScore { get => this.m_Data.QueryInt("MaxScore"); set => this.Set("MaxScore", value); }

        /// <summary>
        /// 排行分：得分 * 10000 加上用时越短越大的部分
        /// </summary>
        public long MaxRankScore { get => this.m_Data.QueryLong("MaxRankScore"); set => this.Set("MaxRankScore", value); }
    }
}
