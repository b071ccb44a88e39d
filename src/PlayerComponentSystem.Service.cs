/*
 * Answers inter-server messages and queries about one role, named by the "actor" key in the DData
 * arguments. The MSG_ handlers pass a notice, confirm box or option box to that player only if
 * they are online, and otherwise drop it without a reply. The CMD_ handlers look up the player
 * even when offline and return either the requested value or a CommonError DData.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerComponentSystem
    {
        public static async ETTask MSG_G2G_ROLE_NOTICE(PlayerComponent self, DData args)
        {
            GetOnline(self, args)?.Notice(args.QueryString("content"), args.Query<object[]>("args"));
        }

        public static async ETTask MSG_G2G_ROLE_CONFIRM(PlayerComponent self, DData args)
        {
            // With an "id" key, the overload that also carries id and data is used. Without it,
            // only content and args are sent. Both overloads send client message 501.
            if (args.ContainsKey("id"))
            {
                GetOnline(self, args)?.Confirm(args.QueryInt("id"), args.QueryData("data"), args.QueryString("content"), args.Query<object[]>("args"));
                return;
            }
            GetOnline(self, args)?.Confirm(args.QueryString("content"), args.Query<object[]>("args"));
        }

        public static async ETTask MSG_G2G_ROLE_OPTION(PlayerComponent self, DData args)
        {
            GetOnline(self, args)?.Option(args.QueryInt("id"), args.QueryData("data"), args.QueryString("content"), args.Query<object[]>("args"));
        }

        /// <summary>
        /// 角色的队伍 {actor, team}：{data: 队伍数据}
        /// </summary>
        public static async ETTask<DData> CMD_G2G_ROLE_TEAM(PlayerComponent self, DData args)
        {
            Player player = self.Get(args.QueryLong("actor"));
            if (player == null)
            {
                return ResponseUtil.CommonError("Role_Not_Exist");
            }
            // The team type is read from args twice, so both reads take the same "team" value. A
            // missing team is reported before GetTeamDb is reached.
            if (player.GetTeam((TeamType)args.QueryInt("team")) == null)
            {
                return ResponseUtil.CommonError("Team_Not_Exist");
            }
            return new DData("data", player.GetTeamDb((TeamType)args.QueryInt("team")));
        }

        /// <summary>
        /// 角色队伍的战力 {actor, team}：{power}
        /// </summary>
        public static async ETTask<DData> CMD_G2G_ROLE_TEAM_POWER(PlayerComponent self, DData args)
        {
            Player player = self.Get(args.QueryLong("actor"));
            if (player == null)
            {
                return ResponseUtil.CommonError("Role_Not_Exist");
            }
            if (player.GetTeam((TeamType)args.QueryInt("team")) == null)
            {
                return ResponseUtil.CommonError("Team_Not_Exist");
            }
            // The power comes from the team's DData through GetTempTeamPower, the same figure the
            // battle-team matching compares.
            return new DData("power", player.GetTeamDb((TeamType)args.QueryInt("team")).GetTempTeamPower());
        }

        /// <summary>
        /// 角色的属性 {actor, attr(PlayerAttrConfig 的 Id)}：{value}，比率属性为万分数
        /// </summary>
        public static async ETTask<DData> CMD_G2G_ROLE_ATTRIB(PlayerComponent self, DData args)
        {
            Role role = self.Get(args.QueryLong("actor"))?.Role;
            PlayerAttrConfig config = PlayerAttrConfigCategory.Instance.Get(args.QueryInt("attr"));
            // An unknown attr id gives the same Role_Not_Exist error as an unknown actor.
            if (role == null || config == null)
            {
                return ResponseUtil.CommonError("Role_Not_Exist");
            }
            Fix64 value = role.ProfitData.GetAttr(config.Key);
            // Value attributes return int_value as it is. Ratio attributes are scaled to
            // ten-thousandths first, so a ratio of 0.125 returns 1250.
            return new DData("value", config.IsValue ? value.int_value : (value * 10000).int_value);
        }
    }
}
