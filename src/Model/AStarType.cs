namespace ETModel
{
    /// <summary>
    /// 寻路地图类型：Obstacle 为只有加入的格子可走，其余都是障碍
    /// </summary>
    public enum AStarType
    {
        Obstacle,
    }
}
