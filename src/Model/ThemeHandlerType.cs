/*
 * The members carry explicit, non-contiguous numbers, so a new member needs its own value rather
 * than relying on order.
 */
namespace ETModel
{
    /// <summary>
    /// 主题活动类型（Theme.Type）中按类型查找的装扮主题
    /// </summary>
    public enum ThemeHandlerType
    {
        Dress_IceSnowIcePalace = 113,
        Dress_IceSnowFireworksWhoWillWin = 114,
        Dress_SpringAppointment = 115,
        Dress_SpringOutingSprintCar = 120,
        Dress_SpringOutingFireworksWhoWillWin = 121,
    }
}
