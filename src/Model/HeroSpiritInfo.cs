/*
 * Holds the active plan, reset bookkeeping, per-chapter reset times and per-plan item usage, with
 * the two maps stored as nested DData.
 */
namespace ETModel
{
    /// <summary>
    /// 英魂：当前使用的方案
    /// </summary>
    public class HeroSpiritInfo : DEntity
    {
        /// <summary>
        /// Plan chooses which HeroSpiritEns entries apply, because their keys are built from plan
        /// and config id through GetEnsId.
        /// </summary>
        public int Plan { get => this.m_Data.QueryInt("Plan"); set => this.Set("Plan", value); }

        /// <summary>
        /// 上次重置时间与达到过的最高总星数
        /// </summary>
        public int ResetTime { get => this.m_Data.QueryInt("ResetTime"); set => this.Set("ResetTime", value); }

        public int MaxAchieve { get => this.m_Data.QueryInt("MaxAchieve"); set => this.Set("MaxAchieve", value); }

        /// <summary>
        /// {章节: 上次重置时间}
        /// </summary>
        public DData ChapterResetTimes { get => this.m_Data.QueryData("ChapterResetTimes"); set => this.Set("ChapterResetTimes", value); }

        /// <summary>
        /// {方案: {道具 id: 方案中已用的数量}}
        /// </summary>
        public DData PlanItemUses { get => this.m_Data.QueryData("PlanItemUses"); set => this.Set("PlanItemUses", value); }
    }
}
