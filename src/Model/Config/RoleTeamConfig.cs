/*
 * Team rows with type, group, hero count, skill slot caps and owning theme. The category looks
 * them up by id, team type, group or theme.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 队伍：Id 为队伍编号，同组（Group）的队伍可设为技能互斥
    /// </summary>
    public class RoleTeamConfig : IConfig
    {
        public int Id { get; set; }

        public TeamType TeamType { get; set; }

        public int Group { get; set; }

        /// <summary>
        /// 同组队伍的城堡技能与收藏品技能互斥（各自保存）
        /// </summary>
        public bool SkillMutex { get; set; }

        public int HeroNum { get; set; }

        /// <summary>
        /// 城堡技能槽与收藏品技能槽的上限（0 为不限）
        /// </summary>
        public int CastleSkill { get; set; }

        public int CollectSkill { get; set; }

        /// <summary>
        /// 主题活动（如 Boss 接力）用的队伍所属的主题
        /// </summary>
        public int Theme { get; set; }
    }

    public class RoleTeamConfigCategory : ConfigCategory<RoleTeamConfigCategory, RoleTeamConfig>
    {
        public RoleTeamConfig GetConfig(int id) => this.Get(id);

        /// <summary>
        /// Returns the first row with that TeamType, or null. Later rows of the same type are never
        /// reached.
        /// </summary>
        public RoleTeamConfig GetConfig(TeamType teamType) => this.Values.FirstOrDefault(c => c.TeamType == teamType);

        /// <summary>
        /// Returns a new list in Values order, which is empty for an unknown group.
        /// </summary>
        public List<RoleTeamConfig> GetConfigs(int group) => this.Values.Where(c => c.Group == group).ToList();

        /// <summary>
        /// Sorted by Id so a theme's teams come back in a fixed order.
        /// </summary>
        public List<RoleTeamConfig> GetConfigsByTheme(int theme) => this.Values.Where(c => c.Theme == theme).OrderBy(c => c.Id).ToList();
    }
}
