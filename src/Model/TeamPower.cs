namespace ETModel
{
    /// <summary>
    /// 队伍战力（TeamEns.TotalPower）
    /// </summary>
    public class TeamPower
    {
        public long Power;
    }
}
