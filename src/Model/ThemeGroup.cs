using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 同一活动组（ThemesConfig.GroupId）的活动
    /// </summary>
    public class ThemeGroup
    {
        public int GroupId { get; }

        public ThemeGroup(int groupId)
        {
            this.GroupId = groupId;
        }

        /// <summary>
        /// 组内某类（ThemeId）活动
        /// </summary>
        public ThemesConfig GetConfigByType(int themeId)
        {
            // A group id of 0 or below means no group and returns null. Otherwise it returns the
            // first config with both the same group and the given theme id, or null.
            return this.GroupId <= 0 ? null : ThemesConfigCategory.Instance.Values.FirstOrDefault(c => c.GroupId == this.GroupId && c.ThemeId == themeId);
        }
    }
}
