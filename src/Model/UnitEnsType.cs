/*
 * Mirrors three UnitType values, so casting between the two enums keeps their meaning.
 */
namespace ETModel
{
    /// <summary>
    /// 单位存档的类型（特殊单位按此分组），取值与 UnitType 相同
    /// </summary>
    public enum UnitEnsType
    {
        HomeGuard = ETHotfix.UnitType.HomeGuard,
        Hero = ETHotfix.UnitType.Hero,
        MazeBattle = ETHotfix.UnitType.MazeBattle,
    }
}
