/*
 * Exposes five boss counters as properties read from and written to the theme data. The two damage
 * values are stored as long; the step and count values as int.
 */
namespace ETModel
{
    /// <summary>
    /// 活动 Boss：每日挑战次数 BattleUse，累计伤害，单次最高伤害与阶段，已领的伤害奖励档
    /// </summary>
    public class ThemeBoss : Theme
    {
        public ThemeBoss(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        public int BattleUse { get => this.m_Data.QueryInt("BattleUse"); set => this.Set("BattleUse", value); }

        /// <summary>
        /// Both damage values use long so large cumulative totals do not overflow int.
        /// </summary>
        public long AccuDamage { get => this.m_Data.QueryLong("AccuDamage"); set => this.Set("AccuDamage", value); }

        public long BossDamage { get => this.m_Data.QueryLong("BossDamage"); set => this.Set("BossDamage", value); }

        public int BossStep { get => this.m_Data.QueryInt("BossStep"); set => this.Set("BossStep", value); }

        public int ReceiveStep { get => this.m_Data.QueryInt("ReceiveStep"); set => this.Set("ReceiveStep", value); }
    }
}
