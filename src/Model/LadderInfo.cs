/*
 * Keeps a role's ladder battle count and rank in the entity's data, where Clear wipes both at
 * once.
 */
namespace ETModel
{
    /// <summary>
    /// 天梯
    /// </summary>
    public class LadderInfo : DEntity
    {
        /// <summary>
        /// 天梯战斗次数
        /// </summary>
        public int BattleCount { get => this.m_Data.QueryInt("BattleCount"); set => this.Set("BattleCount", value); }

        /// <summary>
        /// 天梯名次，0 为未上榜
        /// </summary>
        public int Rank { get => this.m_Data.QueryInt("Rank"); set => this.Set("Rank", value); }

        /// <summary>
        /// Removes every stored field, both BattleCount and Rank, then calls SetDirty, since
        /// clearing m_Data goes around the Set calls the property setters use.
        /// </summary>
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
