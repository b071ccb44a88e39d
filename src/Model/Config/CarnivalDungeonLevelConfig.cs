/*
 * Keeps clear-reward rows per level group, and GetGroup returns the group's first row, or null
 * when the group yields no rows.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 嘉年华地下城各关的过关奖励：组为关卡
    /// </summary>
    public class CarnivalDungeonLevelConfig : ThemeConfig
    {
    }

    public class CarnivalDungeonLevelConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(CarnivalDungeonLevelConfig);

        public CarnivalDungeonLevelConfig GetGroup(int group) => this.GetConfigs(group).Values.FirstOrDefault() as CarnivalDungeonLevelConfig;
    }
}
