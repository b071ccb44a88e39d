namespace ETModel
{
    /// <summary>
    /// 角色档案
    /// </summary>
    public class PlayerProfile : DEntity
    {
        public long Gold { get => this.m_Data.QueryLong("Gold"); set => this.Set("Gold", value); }

        public long Diamond { get => this.m_Data.QueryLong("Diamond"); set => this.Set("Diamond", value); }

        public long UnitExp { get => this.m_Data.QueryLong("UnitExp"); set => this.Set("UnitExp", value); }
    }
}
