namespace ETModel
{
    /// <summary>
    /// 通用错误键（回复 "msg" 的本地化键）
    /// </summary>
    public enum CommonErrors
    {
        NotEnough_Diamond,
    }
}
