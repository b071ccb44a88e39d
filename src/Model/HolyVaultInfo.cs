namespace ETModel
{
    /// <summary>
    /// 圣物宝库
    /// </summary>
    public class HolyVaultInfo : DEntity
    {
        /// <summary>
        /// 解锁那天的开始时间
        /// </summary>
        public int UnlockTime { get => this.m_Data.QueryInt("UnlockTime"); set => this.Set("UnlockTime", value); }
    }
}
