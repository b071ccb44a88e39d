namespace ETModel
{
    /// <summary>
    /// 单位职业
    /// </summary>
    public enum UnitJob
    {
        None = 0,
        Vanguard = 1,
        Guardian = 2,
        Archer = 3,
        Mage = 4,
        Summoner = 5,
        Supply = 6,
    }
}
