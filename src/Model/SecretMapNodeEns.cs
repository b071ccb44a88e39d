namespace ETModel
{
    /// <summary>
    /// 秘境节点
    /// </summary>
    public class SecretMapNodeEns : DEntity
    {
        public int MapId { get => this.m_Data.QueryInt("MapId"); set => this.Set("MapId", value); }
    }
}
