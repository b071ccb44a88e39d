/*
 * Upgrade operation codes: 1 activates a collection item and 2 raises its star.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品的升级方式：激活或升星
    /// </summary>
    public enum CollectionUpgrade
    {
        Active = 1,
        StarUp = 2,
    }
}
