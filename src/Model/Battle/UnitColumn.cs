namespace ETHotfix
{
    /// <summary>
    /// 单位所在列（数值即列号）
    /// </summary>
    public enum UnitColumn
    {

    }
}
