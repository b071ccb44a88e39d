namespace ETModel
{
    /// <summary>
    /// 能量芯片
    /// </summary>
    public class PowerChipInfo : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }
    }
}
