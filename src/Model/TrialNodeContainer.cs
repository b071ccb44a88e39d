namespace ETModel
{
    /// <summary>
    /// 试炼节点（以节点 id 为键）
    /// </summary>
    public class TrialNodeContainer : DContainer<TrialBattleNodeEns>
    {
    }
}
