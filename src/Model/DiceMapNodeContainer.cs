namespace ETModel
{
    /// <summary>
    /// 骰子地图节点
    /// </summary>
    public class DiceMapNodeContainer : DContainer<DiceMapNodeEns>
    {
    }
}
