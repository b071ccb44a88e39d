/*
 * Target-selection modes for a unit; None (0) is what an unset field holds.
 */
namespace ETHotfix
{
    /// <summary>
    /// 目标选择方式
    /// </summary>
    public enum UnitAI
    {
        None = 0,
        Near = 1,
        Far = 2,
        LowHp = 3,
        Random = 4,
    }
}
