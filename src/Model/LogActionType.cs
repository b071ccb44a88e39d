namespace ETModel
{
    /// <summary>
    /// 道具流水的方向
    /// </summary>
    public enum LogActionType
    {
        Increase = 1,
        Decrease = 2,
    }
}
