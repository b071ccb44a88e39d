/*
 * Job codes 1 to 6 with None at 0; since they are used in numeric order, inserting or reordering
 * members changes behaviour.
 */
namespace ETHotfix
{
    /// <summary>
    /// 职业，按数值顺序使用
    /// </summary>
    public enum UnitJob
    {
        None = 0,
        Summoner = 1,
        Mage = 2,
        Archer = 3,
        Guardian = 4,
        Vanguard = 5,
        Supply = 6,
    }
}
