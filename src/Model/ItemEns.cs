namespace ETModel
{
    /// <summary>
    /// 背包道具：同一道具叠放在一条里
    /// </summary>
    public class ItemEns : DEntity
    {
        public virtual long IID { get => this.m_Data.QueryLong("iid"); set => this.Set("iid", value); }

        public virtual int ClassId { get => this.m_Data.QueryInt("cid"); set => this.Set("cid", value); }

        public int Amount { get => this.m_Data.QueryInt("num"); set => this.Set("num", value); }

        public bool Lock { get => this.m_Data.QueryBoolean("lock"); set => this.Set("lock", value); }
    }
}
