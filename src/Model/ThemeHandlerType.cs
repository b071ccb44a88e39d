namespace ETModel
{
    /// <summary>
<<<<<<< HEAD
    /// 主题活动类型（ThemesConfig.ThemeId）中购买 VIP 时有联动的几类
    /// </summary>
    public enum ThemeHandlerType
    {
        /// <summary>
        /// 冰雪宫殿（冰雪 VIP 使其钻石奖池加两成）
        /// </summary>
        Dress_IceSnowIcePalace = 111,

        /// <summary>
        /// 春日约会（春日 VIP 补发已领任务的 VIP 奖励）
        /// </summary>
        Dress_SpringAppointment = 112,

        /// <summary>
        /// 踏青赛车（踏青 VIP 使其钻石奖池加两成）
        /// </summary>
        Dress_SpringOutingSprintCar = 113,

        /// <summary>
        /// 冰雪、踏青烟花（燃放烟花得惊喜奖励）
        /// </summary>
        Dress_IceSnowFireworksWhoWillWin = 114,

        Dress_SpringOutingFireworksWhoWillWin = 115,
=======
    /// 主题活动类型（Theme.Type）中按类型查找的装扮主题
    /// </summary>
    public enum ThemeHandlerType
    {
        Dress_IceSnowIcePalace = 113,
        Dress_IceSnowFireworksWhoWillWin = 114,
        Dress_SpringAppointment = 115,
        Dress_SpringOutingSprintCar = 120,
        Dress_SpringOutingFireworksWhoWillWin = 121,
>>>>>>> main
    }
}
