/*
 * Zero means no marquee is sent at all.
 */
namespace ETModel
{
    /// <summary>
    /// 跑马灯发给谁：不发、只发自己、发全服
    /// </summary>
    public enum HornTargetType
    {
        None = 0,
        Self = 1,
        Dist = 2,
    }
}
