namespace ETHotfix
{
    /// <summary>
    /// 单位元素属性
    /// </summary>
    public enum UnitAttr
    {
        None = 0,
    }
}
