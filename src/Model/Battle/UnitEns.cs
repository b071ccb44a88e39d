namespace ETModel
{
    /// <summary>
    /// 单位存档（战斗读到的字段）
    /// </summary>
    public class UnitEns : DEntity
    {
        public long IID => this.m_Data.QueryLong("IID");
        public int UnitId => this.m_Data.QueryInt("UnitId");
        public int Advance => this.m_Data.QueryInt("Advance");
        public int Quality => this.m_Data.QueryInt("Quality");
        public int Level => this.m_Data.QueryInt("Level");
        public int LevelStep => this.m_Data.QueryInt("LevelStep");
        public bool Lock => this.m_Data.QueryBoolean("Lock");
        public int Type => this.m_Data.QueryInt("Type");
        public DData Equips => this.m_Data.QueryData("eqs");
        public int Awaken => this.m_Data.QueryInt("Awaken");

        /// <summary>
        /// 第 index 个纹章槽（0 起）的纹章实例 id
        /// </summary>
        public long GetEmblem(int index)
        {
            return this.m_Data.QueryLong($"es{index + 1}");
        }
    }
}
