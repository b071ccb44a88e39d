namespace ETModel
{
    /// <summary>
    /// 远野塔
    /// </summary>
    public class TohnoInfo : DEntity
    {
        /// <summary>
        /// 各章获得的星：{章: 星}
        /// </summary>
        public DData Stars { get => this.m_Data.QueryData("Stars"); set => this.Set("Stars", value); }
    }
}
