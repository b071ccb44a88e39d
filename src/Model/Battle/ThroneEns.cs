namespace ETModel
{
    /// <summary>
    /// 王座存档
    /// </summary>
    public class ThroneEns : DEntity
    {
    }
}
