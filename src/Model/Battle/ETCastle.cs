namespace ETHotfix
{
    /// <summary>
    /// 城堡节点
    /// </summary>
    public enum ETCastle
    {
        Zhui = 0,
        Zhong = 1,
        Tou = 2,
    }
}
