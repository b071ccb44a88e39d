namespace ETModel
{
    /// <summary>
    /// 单位类型（配置的 UnitType，也是单位存档的类型 UnitEns.Type）
    /// </summary>
    public enum UnitType
    {
        None = 0,
        Army = 1,
        Turret = 2,
        Armor = 3,
        Amplifier = 4,
        Charger = 5,
        Guard = 6,
        HomeGuard = 7,
        Castle = 8,
        Reinforcements = 9,
        Hero = 10,
        Summon = 11,
        MazeBattle = 12,
        Monster = 13,
        Flag = 14,
        Single = 15,
    }
}
