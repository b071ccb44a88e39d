namespace ETModel
{
    /// <summary>
    /// 英魂：每套方案各自的星数；键为 GetEnsId(方案, 配置 id) 的 UID
    /// </summary>
    public class HeroSpiritEns : DEntity
    {
        public int Star { get => this.m_Data.QueryInt("Star"); set => this.Set("Star", value); }

        public bool IsActive { get => this.m_Data.QueryBoolean("IsActive"); set => this.Set("IsActive", value); }

        /// <summary>
        /// Plan 2 with config 305 gives 200305; config ids must stay below 100000 for each plan's
        /// range to stay apart.
        /// </summary>
        public static int GetEnsId(int plan, int configId) => plan * 100000 + configId;
    }
}
