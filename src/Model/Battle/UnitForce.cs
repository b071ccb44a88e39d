namespace ETHotfix
{
    /// <summary>
    /// 单位势力
    /// </summary>
    public enum UnitForce
    {
        None = 0,
    }
}
