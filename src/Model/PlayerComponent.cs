/*
 * Indexes this server's players by actor id, with a second map from account to actor id; Get
 * returns null for an unknown id instead of throwing.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 本服的所有玩家（按 ActorId 与账号）
    /// </summary>
    public class PlayerComponent : SingleComponent<PlayerComponent>
    {
        public readonly Dictionary<long, Player> Players = new Dictionary<long, Player>();

        /// <summary>
        /// Account to actor id, which is then resolved through Players.
        /// </summary>
        public readonly Dictionary<string, long> Accounts = new Dictionary<string, long>();

        public Player Get(long actorId)
        {
            return this.Players.TryGetValue(actorId, out Player player) ? player : null;
        }
    }
}
