namespace ETModel
{
    /// <summary>
    /// 版本开关
    /// </summary>
    public static class VER
    {
        /// <summary>
        /// 购买活动 VIP 时另发一张 VIP 凭证道具（ThemesConfig.Card）
        /// </summary>
        public const bool UseVipFakeItem = true;
    }
}
