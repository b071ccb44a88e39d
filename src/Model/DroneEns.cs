namespace ETModel
{
    /// <summary>
    /// 无人机
    /// </summary>
    public class DroneEns : DEntity
    {
        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }
    }
}
