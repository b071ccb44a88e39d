/*
 * Builds the God Fall season timer, bounded by the first ThemesConst.GodFall theme, with each
 * config row becoming a node that enters state Id at Time seconds after the start.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 神之陨落赛季：每行一个状态（Id 为 AreaGodFallState），在赛季（主题 ThemesConst.GodFall）开始 Time 秒后进入
    /// </summary>
    public class AreaGodFallConfig : IConfig
    {
        public const int AreaGodFallService = (int)PlayServiceId.AreaGodFall;

        public int Id { get; set; }

        public int Time { get; set; }

        /// <summary>
        /// 本季的定时器：从主题开始到结束，按配置进入各状态
        /// </summary>
        public static ChainTimer CreateTimer()
        {
            ThemesConfig theme = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall)[0];
            ChainTimer timer = ChainTimer.Create("AreaGodFall").SetTime(theme.StartTime, theme.EndTime).ConfigDebug(true);
            // Rows are added in ascending Time whatever their table order, and rows with equal
            // Time keep their table order because OrderBy is a stable sort.
            foreach (AreaGodFallConfig config in AreaGodFallConfigCategory.Instance.Values.OrderBy(c => c.Time))
            {
                timer.AddNode(config.Time, config.Id);
            }
            return timer;
        }
    }

    public class AreaGodFallConfigCategory : ConfigCategory<AreaGodFallConfigCategory, AreaGodFallConfig>
    {
    }
}
