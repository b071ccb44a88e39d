/*
 * Per-level rewards of each level-pass group, read as theme table rows with no extra columns.
 */
namespace ETModel
{
    /// <summary>
    /// 等级通行证各组的等级奖励（组为通行证组，No 为等级）
    /// </summary>
    public class ThemeVipPassGroupConfig : ThemeConfig
    {
    }

    public class ThemeVipPassGroupConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemeVipPassGroupConfig);
    }
}
