/*
 * Physical and Physics share the value 1, so they compare equal and ToString may return either
 * name.
 */
namespace ETModel
{
    /// <summary>
    /// 攻击类型
    /// </summary>
    public enum AtkType
    {
        None = 0,
        Physical = 1,
        Physics = 1,
        Magic = 2,
    }
}
