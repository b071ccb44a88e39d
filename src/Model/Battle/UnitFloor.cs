namespace ETHotfix
{
    /// <summary>
    /// 单位所在排（数值即排号）
    /// </summary>
    public enum UnitFloor
    {

    }
}
