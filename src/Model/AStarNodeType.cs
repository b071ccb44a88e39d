namespace ETModel
{
    /// <summary>
    /// 寻路格子类型
    /// </summary>
    public enum AStarNodeType
    {
        Walk,
    }
}
