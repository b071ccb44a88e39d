/*
 * Selectable reward rows; the category re-types its lookups by Id and by No and group to this row
 * class.
 */
namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的可选奖励（主题分表的行，选择时用 Id）；组 0 的第 No 档是奖励组 No 未选择时的默认奖励
    /// </summary>
    public class ThemePresentGroupConfig : ThemeConfig
    {
        public int ItemId { get; set; }

        public int Num { get; set; }
    }

    public class ThemePresentGroupConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(ThemePresentGroupConfig);

        /// <summary>
        /// The as-cast gives null when the base lookup finds no row of this class.
        /// </summary>
        public new ThemePresentGroupConfig Get(int id) => base.Get(id) as ThemePresentGroupConfig;

        public new ThemePresentGroupConfig GetConfig(int no, int group) => base.GetConfig(no, group) as ThemePresentGroupConfig;
    }
}
