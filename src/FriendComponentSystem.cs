/*
 * Answers a friend duel request by finding the challenged player and replying with that player's
 * arena defence team data.
 */
using ETModel;

namespace ETHotfix
{
    public static class FriendComponentSystem
    {
        /// <summary>
        /// 好友切磋 {actor 被切磋的角色}：回复其防守队伍 {data}
        /// </summary>
        public static async ETTask<DData> CMD_G2G_FRIEND_DUEL(FriendComponent self, DData args)
        {
            Player player = PlayerComponent.Instance.Get(args.QueryLong("actor"));
            if (player == null)
            {
                return ResponseUtil.CommonError("Role_Not_Exist");
            }
            // A player without an arena defence team has nothing to fight with, so the request
            // fails with Team_Not_Exist.
            if (player.GetTeam(TeamType.ArenaDefence) == null)
            {
                return ResponseUtil.CommonError("Team_Not_Exist");
            }
            return new DData("data", player.GetTeamDb(TeamType.ArenaDefence));
        }
    }
}
