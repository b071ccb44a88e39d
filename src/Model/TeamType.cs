namespace ETModel
{
    /// <summary>
    /// 队伍类型
    /// </summary>
    public enum TeamType
    {
        None = 0,
    }
}
