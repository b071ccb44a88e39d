/*
 * Fishing progress for a role, made up of levels, rod upgrades, free bait and the time bait
 * recovery was last settled, all stored as integers in the backing data.
 */
namespace ETModel
{
    /// <summary>
    /// 钓鱼
    /// </summary>
    public class FishingInfo : DEntity
    {
        public int FishingLevel { get => this.m_Data.QueryInt("FishingLevel"); set => this.Set("FishingLevel", value); }

        /// <summary>
        /// 鱼饵恢复的结算时间
        /// </summary>
        public int BalanceTime { get => this.m_Data.QueryInt("BalanceTime"); set => this.Set("BalanceTime", value); }

        public int FishingRodStar { get => this.m_Data.QueryInt("FishingRodStar"); set => this.Set("FishingRodStar", value); }

        public int FishingRodLevel { get => this.m_Data.QueryInt("FishingRodLevel"); set => this.Set("FishingRodLevel", value); }

        /// <summary>
        /// 免费鱼饵
        /// </summary>
        public int FreeBait { get => this.m_Data.QueryInt("FreeBait"); set => this.Set("FreeBait", value); }

        /// <summary>
        /// Clear wipes every key, so every property reads its default afterwards.
        /// </summary>
        public void Clear()
        {
            this.m_Data.Clear();
            // SetDirty flags the wiped record as changed.
            this.SetDirty();
        }
    }
}
