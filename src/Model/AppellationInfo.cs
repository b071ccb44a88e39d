namespace ETModel
{
    /// <summary>
    /// 称号
    /// </summary>
    public class AppellationInfo : DEntity
    {
        /// <summary>
        /// 拥有的称号：{id: 到期时间，0 为永久}
        /// </summary>
        public DData Owned { get => this.m_Data.QueryData("Owned"); set => this.Set("Owned", value); }
    }
}
