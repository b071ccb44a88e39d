using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 同一组（ThemesConfig.GroupId 相同）的活动
    /// </summary>
    public class ThemesGroup
    {
        public List<ThemesConfig> Configs { get; set; }

        /// <summary>
        /// 组里某类型（ThemeId）的活动
        /// </summary>
        public ThemesConfig GetConfigByType(int type) => this.Configs.FirstOrDefault(c => c.ThemeId == type);
    }
}
