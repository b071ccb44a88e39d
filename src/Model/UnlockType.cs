/*
 * The unlock methods: by level, or by spending gold or diamonds.
 */
namespace ETModel
{
    /// <summary>
    /// 功能解锁方式：堡垒等级要求，或花费金币/钻石
    /// </summary>
    public enum UnlockType
    {
        Level = 1,
        Gold = 2,
        Diamond = 3,
    }
}
