namespace ETModel
{
    /// <summary>
    /// 骰子地图
    /// </summary>
    public class DiceMapInfo : DEntity
    {
        /// <summary>
        /// 地图等级
        /// </summary>
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        /// <summary>
        /// 骰子结算时间
        /// </summary>
        public int BalanceTime { get => this.m_Data.QueryInt("BalanceTime"); set => this.Set("BalanceTime", value); }
    }
}
