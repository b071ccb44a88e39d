namespace ETHotfix
{
    /// <summary>
    /// 近战或远程
    /// </summary>
    public enum UnitAtkKind
    {
        Close = 1,
        Range = 2,
    }
}
