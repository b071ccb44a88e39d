/*
 * Team rows hold slot data, castle and level. The static helpers convert between team types and
 * team numbers through RoleTeamConfigCategory, and fall back to the enum's numeric value when the
 * lookup yields no row.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 配置的队伍（关卡敌方等）：Other 中的 SlotInfos 槽位单位、城堡单位与队伍等级；
    /// 以及队伍类型与队伍编号的换算（据 RoleTeamConfig；没配的类型以其数值为编号）
    /// </summary>
    public class TeamConfig : IConfig
    {
        public int Id { get; set; }
        public DData Other = new DData();
        public int Castle;
        public int Level;

        public static int GetTeam(TeamType teamType)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamType)?.Id ?? (int)teamType;
        }

        public static TeamType GetTeamType(int teamNo)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamNo)?.TeamType ?? (TeamType)teamNo;
        }

        /// <summary>
        /// A team type with no role-team row counts as having no skill mutex.
        /// </summary>
        public static bool IsMultiSkillMutex(TeamType teamType)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamType)?.SkillMutex ?? false;
        }
    }

    public class TeamConfigCategory : ConfigCategory<TeamConfigCategory, TeamConfig>
    {
    }
}
