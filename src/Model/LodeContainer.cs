namespace ETModel
{
    /// <summary>
    /// 已开放的矿场
    /// </summary>
    public class LodeContainer : DContainer<LodeEns>
    {
    }
}
