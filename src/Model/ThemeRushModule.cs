/*
 * The global module for the rush theme, holding a shared progress counter per theme period.
 */
namespace ETModel
{
    /// <summary>
    /// 城堡冲刺的全服数据模块：全服累计进度（progress）
    /// </summary>
    public class ThemeRushModule : ThemeModule
    {
        protected override ThemeModuleData CreateData() => new ThemeModuleData();

        public void AddProgress(Theme theme, int value)
        {
            // Progress is added only when data exists for the theme's current start time;
            // otherwise the call does nothing.
            ThemeModuleData data = this.Get(theme.ID, theme.StartTime);
            data?.AddInt("progress", value);
        }
    }
}
