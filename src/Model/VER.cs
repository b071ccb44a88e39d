namespace ETModel
{
    /// <summary>
    /// 版本开关（读自 config/Settings.json）
    /// </summary>
    public static class VER
    {
        /// <summary>
        /// 主题特权购买时另发一张特权卡道具
        /// </summary>
        public static bool UseVipFakeItem => App.Options.Settings.UseVipFakeItem;
    }
}
