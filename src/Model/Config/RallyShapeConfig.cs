/*
 * Maps a rally theme and a slot number to a selectable shape.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 集结抽奖可选的心仪图纸：活动 ThemeId 的第 No 项
    /// </summary>
    public class RallyShapeConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int No { get; set; }

        public int Shape { get; set; }
    }

    public class RallyShapeConfigCategory : ConfigCategory<RallyShapeConfigCategory, RallyShapeConfig>
    {
        /// <summary>
        /// Linear search that returns the first match, or null when the theme has no such slot.
        /// </summary>
        public RallyShapeConfig GetConfig(int themeId, int no) => this.Values.FirstOrDefault(c => c.ThemeId == themeId && c.No == no);
    }
}
