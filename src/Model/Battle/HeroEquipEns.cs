namespace ETModel
{
    /// <summary>
    /// 英雄装备存档（战斗读到的字段）
    /// </summary>
    public class HeroEquipEns : DEntity
    {
        public int ClassId => this.m_Data.QueryInt("ClassId");
        public int Level => this.m_Data.QueryInt("Level");
        public int Star => this.m_Data.QueryInt("Star");
        public int Awake => this.m_Data.QueryInt("Awake");
        public int SLevel => this.m_Data.QueryInt("SLevel");
        public int Group => this.m_Data.QueryInt("Group");
    }
}
