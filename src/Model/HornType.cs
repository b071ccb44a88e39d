namespace ETModel
{
    /// <summary>
    /// 跑马灯类型（客户端按它选文案）
    /// </summary>
    public enum HornType
    {
        None = 0,
    }
}
