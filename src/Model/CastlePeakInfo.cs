namespace ETModel
{
    /// <summary>
    /// 堡垒巅峰
    /// </summary>
    public class CastlePeakInfo : DEntity
    {
        /// <summary>
        /// 神位
        /// </summary>
        public int God { get => this.m_Data.QueryInt("God"); set => this.Set("God", value); }
    }
}
