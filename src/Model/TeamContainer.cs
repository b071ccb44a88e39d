namespace ETModel
{
    /// <summary>
    /// 角色的全部队伍
    /// </summary>
    public class TeamContainer : DContainer<TeamEns>
    {
    }
}
