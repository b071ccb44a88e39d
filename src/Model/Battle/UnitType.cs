/*
 * Unit type codes 1 to 15 shared by configuration and saved units; CacheUnits compares a saved
 * unit's integer Type with (int)Hero, so these numbers must stay stable.
 */
namespace ETHotfix
{
    /// <summary>
    /// 单位类型（配置的 UnitType）；也是单位存档的类型 UnitEns.Type：普通英雄为 Hero，特殊单位为 HomeGuard、MazeBattle 等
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
        HomeGuard = 7,
        Single = 8,
        Monster = 9,
        Summon = 10,
        Hero = 11,
        MazeBattle = 12,
        Charger = 13,
        Reinforcements = 14,
        Flag = 15,
    }
}
