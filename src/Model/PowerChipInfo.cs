namespace ETModel
{
    /// <summary>
    /// 芯片：等级 1..Level 的 PowerChipConfig 属性已生效
    /// </summary>
    public class PowerChipInfo : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
