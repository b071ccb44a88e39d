/*
 * Persisted challenge dungeon progress. Chapter and Level read as 1 when unset, IsMulti marks the
 * multi-team stage of the current level, and RewardValue is a bit set over this entity.
 */
namespace ETModel
{
    /// <summary>
    /// 挑战副本：当前章节与关卡（每关先单人后多队），重刷次数，首通奖励领取记录
    /// </summary>
    public class ChallengeDungeonInfo : DEntity
    {
        /// <summary>
        /// 各关首通奖励是否已领
        /// </summary>
        public static readonly DBits<ChallengeDungeonInfo> RewardValue = new DBits<ChallengeDungeonInfo>("RewardValue");

        public int Chapter { get => this.m_Data.QueryInt("Chapter", 1); set => this.Set("Chapter", value); }

        public int Level { get => this.m_Data.QueryInt("Level", 1); set => this.Set("Level", value); }

        /// <summary>
        /// Defaults to false, so an unset level starts at its single-player stage.
        /// </summary>
        public bool IsMulti { get => this.m_Data.QueryBoolean("IsMulti", false); set => this.Set("IsMulti", value); }

        /// <summary>
        /// 今日重刷次数
        /// </summary>
        public int ChallengeTimes { get => this.m_Data.QueryInt("ChallengeTimes"); set => this.Set("ChallengeTimes", value); }
    }
}
