/*
 * A relic entry keyed by its config id. Every field is read from and written to the entity's DData
 * through Set.
 */
namespace ETModel
{
    /// <summary>
    /// 遗物：键为遗物配置 id；能量随时间恢复
    /// </summary>
    public class RelicEns : DEntity
    {
        /// <summary>
        /// Parses Index on every access, so an Index that is not an integer makes int.Parse throw.
        /// </summary>
        public int ClassId => int.Parse(this.Index);

        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public int Floors { get => this.m_Data.QueryInt("Floors"); set => this.Set("Floors", value); }

        public int FloorsNum { get => this.m_Data.QueryInt("FloorsNum"); set => this.Set("FloorsNum", value); }

        public int Energy { get => this.m_Data.QueryInt("Energy"); set => this.Set("Energy", value); }

        public long BalanceTime { get => this.m_Data.QueryLong("BalanceTime"); set => this.Set("BalanceTime", value); }
    }
}
