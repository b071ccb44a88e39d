namespace ETModel
{
    /// <summary>
    /// 荣耀之旅
    /// </summary>
    public class GloryJourneyInfo : DEntity
    {
        /// <summary>
        /// 可重置次数
        /// </summary>
        public int ResetTimes { get => this.m_Data.QueryInt("ResetTimes"); set => this.Set("ResetTimes", value); }
    }
}
