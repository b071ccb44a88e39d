/*
 * Values start at 1, leaving zero for no operation.
 */
namespace ETModel
{
    /// <summary>
    /// 装备养成操作（日志用）
    /// </summary>
    public enum EquipOperType
    {
        Strength = 1,
        Star = 2,
        Refine = 3,
        Awake = 4,
        Unlock = 5,
    }
}
