/*
 * Monster category codes, with None as the zero default.
 */
namespace ETHotfix
{
    /// <summary>
    /// 怪物类型
    /// </summary>
    public enum MonsterType
    {
        None = 0,
        Boss = 1,
        Orchin = 2,
        Elite = 3,
    }
}
