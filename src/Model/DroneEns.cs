namespace ETModel
{
    /// <summary>
    /// 无人机
    /// </summary>
    public class DroneEns : DEntity
    {
    }
}
