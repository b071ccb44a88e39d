/*
 * After the common setup, every initialize (reload included) starts the ThemeRush module with this
 * theme.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 城堡冲刺：本期的全服累计进度在 ThemeRush 模块
    /// </summary>
    public class Theme_ThemeRush : Theme_Common
    {
        public override void Initialize(ThemesConfig config, bool reload)
        {
            base.Initialize(config, reload);
            SingleComponent<ThemeComponent>.Instance.GetModule(nameof(ThemeRush)).Start(this);
        }
    }
}
