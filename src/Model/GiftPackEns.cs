namespace ETModel
{
    /// <summary>
    /// 推给角色的礼包
    /// </summary>
    public class GiftPackEns : DEntity
    {
        public int ID { get => this.m_Data.QueryInt("ID"); set => this.Set("ID", value); }

        public int EndTime { get => this.m_Data.QueryInt("EndTime"); set => this.Set("EndTime", value); }
    }
}
