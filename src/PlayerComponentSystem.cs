using ETModel;

namespace ETHotfix
{
    public static class PlayerComponentSystem
    {
        /// <summary>
        /// 登录：第一次时创建账号的角色，之后取回同一角色；发出进入世界事件
        /// </summary>
        public static async ETTask<Player> LoginAsync(this PlayerComponent self, string account)
        {
            Player player;
            if (self.Accounts.TryGetValue(account, out long actorId))
            {
                player = self.Get(actorId);
            }
            else
            {
                Role role = new Role(account, IdGenerater.GenerateId());
                role.CreateTime = DateMgr.Game.Now;
                player = new Player { Role = role };
                role.Player = player;
                self.Players[role.ActorId] = player;
                self.Accounts[account] = role.ActorId;
            }

            player.IsConnected = true;
            await Game.EventSystem.PublishAsync(new AsyncEvent.EnterWorld { Role = player.Role });
            return player;
        }

        /// <summary>
        /// 登出：发出离开世界事件
        /// </summary>
        public static async ETTask LogoutAsync(this PlayerComponent self, Player player)
        {
            player.IsConnected = false;
            await Game.EventSystem.PublishAsync(new AsyncEvent.LeaveWorld { Role = player.Role });
        }
    }
}
