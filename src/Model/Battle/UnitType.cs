namespace ETHotfix
{
    /// <summary>
    /// 单位类型
    /// </summary>
    public enum UnitType
    {
        None = 0,
        Castle = 1,
        Army = 2,
        Turret = 3,
        Armor = 4,
        Amplifier = 5,
        Guard = 6,
        Charger = 7,
        Single = 8,
        Monster = 9,
        Summon = 10,
        Hero = 11,
    }
}
