/*
 * Two artifact attribute kinds, fixed to the values 0 and 1.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品属性的种类：固定值，或按全局条件达成的倍数给
    /// </summary>
    public enum ArtifactAttrType
    {
        Normal = 0,
        Condition = 1,
    }
}
