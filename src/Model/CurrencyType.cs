/*
 * Names currency item ids as enum values; Gold and Diamond match the ids in CostType.
 */
namespace ETModel
{
    /// <summary>
    /// 货币道具 id
    /// </summary>
    public enum CurrencyType
    {
        Gold = 1001,
        Diamond = 1002,
        UnitExp = 1003,
        Exp = 1004,
        RewardBoardPoint = 1031,
        Dust = 1239,
    }
}
