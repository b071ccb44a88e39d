namespace ETModel
{
    /// <summary>
    /// 关卡：主线关卡数、塔的层数与奖励
    /// </summary>
    public class LevelHelper : SingleComponent<LevelHelper>
    {
    }
}
