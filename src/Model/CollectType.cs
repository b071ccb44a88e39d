namespace ETModel
{
    /// <summary>
    /// 收藏品种类：特殊收藏品不能升星
    /// </summary>
    public enum CollectType
    {
        Normal = 0,
        Special = 1,
    }
}
