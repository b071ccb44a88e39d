namespace ETModel
{
    /// <summary>
    /// 背包物品存档；键为实例 id 的 UID（可叠放的物品以配置 id 为实例 id）
    /// </summary>
    public class ItemEns : DEntity
    {
        public long IID => this.Index.UID();

        public int ClassId { get => this.m_Data.QueryInt("ClassId"); set => this.Set("ClassId", value); }

        public int Amount { get => this.m_Data.QueryInt("num"); set => this.Set("num", value); }

        public bool Lock { get => this.m_Data.QueryBoolean("lock"); set => this.Set("lock", value); }
    }
}
