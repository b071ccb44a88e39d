namespace ETModel
{
    /// <summary>
<<<<<<< HEAD
    /// 版本开关
=======
    /// 版本开关（读自 config/Settings.json）
>>>>>>> main
    /// </summary>
    public static class VER
    {
        /// <summary>
<<<<<<< HEAD
        /// 购买活动 VIP 时另发一张 VIP 凭证道具（ThemesConfig.Card）
        /// </summary>
        public const bool UseVipFakeItem = true;
=======
        /// 主题特权购买时另发一张特权卡道具
        /// </summary>
        public static bool UseVipFakeItem => App.Options.Settings.UseVipFakeItem;
>>>>>>> main
    }
}
