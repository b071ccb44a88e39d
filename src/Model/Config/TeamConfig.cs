using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 队伍类型与队伍编号的换算（据 RoleTeamConfig；没配的类型以其数值为编号）
    /// </summary>
    public static class TeamConfig
    {
        public static int GetTeam(TeamType teamType)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamType)?.Id ?? (int)teamType;
        }

        public static TeamType GetTeamType(int teamNo)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamNo)?.TeamType ?? (TeamType)teamNo;
        }

        public static bool IsMultiSkillMutex(TeamType teamType)
        {
            return RoleTeamConfigCategory.Instance.GetConfig(teamType)?.SkillMutex ?? false;
        }
    }
}
