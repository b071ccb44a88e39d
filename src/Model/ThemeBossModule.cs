namespace ETModel
{
    /// <summary>
    /// 活动 Boss 的全服状态模块
    /// </summary>
    public class ThemeBossModule : ThemeModule
    {
        protected override ThemeModuleData CreateData() => new ThemeBossData();
    }
}
