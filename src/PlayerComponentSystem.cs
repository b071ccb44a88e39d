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
                player.AddComponent<RoleActionComponent>();
                self.Players[role.ActorId] = player;
                self.Accounts[account] = role.ActorId;
                InitRole(player);
            }

            player.IsConnected = true;
            await Game.EventSystem.PublishAsync(new AsyncEvent.EnterWorld { Role = player.Role });
            return player;
        }

        /// <summary>
        /// 新角色：堡垒 1 级，配置的头像（初始物品与单位在第一次进入世界时发放）
        /// </summary>
        private static void InitRole(Player player)
        {
            Role role = player.Role;
            role.Castle.IID = IdGenerater.GenerateId();
            role.Castle.Level = 1;
            role.Figure.Level = 1;
            role.Figure.DistId = App.DistId;
            role.Figure.Icon = CommonConfig.RoleInitIcon;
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
