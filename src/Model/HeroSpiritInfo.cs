namespace ETModel
{
    /// <summary>
    /// 英魂：当前使用的方案
    /// </summary>
    public class HeroSpiritInfo : DEntity
    {
        public int Plan { get => this.m_Data.QueryInt("Plan"); set => this.Set("Plan", value); }
    }
}
