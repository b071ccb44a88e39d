/*
 * Keeps every player in memory in two maps: Players by actor id, and Accounts from account name to
 * actor id. Login reuses the mapped role or creates and registers a new one, then sets IsConnected
 * and publishes EnterWorld. Logout clears the flag and publishes LeaveWorld but leaves the player
 * registered. The MSG_ and CMD_ handlers route server messages to players through GetOnline, which
 * filters on IsConnected. Push messages are sent to IPushHandler subclasses, which are found by
 * reflection on the first push and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerComponentSystem
    {
        /// <summary>
        /// 登录：第一次时创建账号的角色，之后取回同一角色；发出进入世界事件
        /// </summary>
        public static async ETTask<Player> LoginAsync(this PlayerComponent self, string account)
        {
            Player player;
            // A known account looks its actor id up again through self.Get, so reuse depends on
            // the player that was registered when the role was created.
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
                // Both maps are filled before InitRole runs, and before EnterWorld is published
                // for the new role.
                self.Players[role.ActorId] = player;
                self.Accounts[account] = role.ActorId;
                InitRole(player);
            }

            // IsConnected is the flag that GetOnline and ServerHorn check. It is set before
            // EnterWorld, so event handlers already see the player as online.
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
            // The player stays in Players and Accounts, so the next login for this account reuses
            // the same Player object.
            player.IsConnected = false;
            await Game.EventSystem.PublishAsync(new AsyncEvent.LeaveWorld { Role = player.Role });
        }

        /// <summary>
        /// 全服跑马灯：发给在线且符合条件的玩家
        /// </summary>
        public static void ServerHorn(this PlayerComponent self, HornType type, Func<Player, bool> match, object[] args)
        {
            foreach (Player player in self.Players.Values)
            {
                // A null match sends the horn to every connected player.
                if (player.IsConnected && (match == null || match(player)))
                {
                    player.Horn((int)type, args);
                }
            }
        }
    

        /// <summary>
        /// Keyed by each handler's Name. ToDictionary throws on a repeated key, so Name must be
        /// unique across IPushHandler types.
        /// </summary>
        private static Dictionary<string, IPushHandler> s_PushHandlers;

        private static Player GetOnline(PlayerComponent self, DData args)
        {
            Player player = self.Get(args.QueryLong("actor"));
            // Returns null for an unknown actor and for one who is not connected.
            return player is { IsConnected: true } ? player : null;
        }

        /// <summary>
        /// 推送给角色的服务器消息 {guid, type, args}：交给 Name 为 type 的推送处理者
        /// </summary>
        public static async ETTask MSG_G2G_PLAYER_PUSH(PlayerComponent self, DData args)
        {
            s_PushHandlers ??= Game.EventSystem.GetSubclass(typeof(IPushHandler)).Select(t => (IPushHandler)Activator.CreateInstance(t)).ToDictionary(h => h.Name);
            string type = args.QueryString("type");
            // This role is found from a guid string converted by RadixHelper.UID, not from
            // "actor", and whether it is connected is not checked.
            Role role = self.Get(RadixHelper.UID(args.QueryString("guid")))?.Role;
            // The null check on type keeps a null key away from TryGetValue, which throws on one.
            if (!s_PushHandlers.TryGetValue(type ?? "", out IPushHandler handler) || role == null)
            {
                Log.Warning($"推送{type}无法处理：{args}");
                return;
            }
            await handler.Run(role, args.QueryData("args"));
        }

        /// <summary>
        /// 发给在线角色的客户端消息 {actor, id, args}
        /// </summary>
        public static async ETTask MSG_G2G_ROLE_MESSAGE(PlayerComponent self, DData args)
        {
            GetOnline(self, args)?.SendMessage(args.QueryInt("id"), args.QueryData("args"));
        }

        /// <summary>
        /// 给在线角色的跑马灯 {type, actor, args}
        /// </summary>
        public static async ETTask MSG_G2G_HORN_ROLE(PlayerComponent self, DData args)
        {
            GetOnline(self, args)?.Horn(args.QueryInt("type"), args.Query<object[]>("args"));
        }

        /// <summary>
        /// 全服跑马灯 {type, args}
        /// </summary>
        public static async ETTask MSG_G2G_HORN_SERVER(PlayerComponent self, DData args)
        {
            // No filter is passed, so every connected player gets the horn.
            self.ServerHorn((HornType)args.QueryInt("type"), null, args.Query<object[]>("args"));
        }

        /// <summary>
        /// 角色的形象信息 {actor, type}：{n 名字, ic 头像, hf 头像框, dist 区组}
        /// </summary>
        public static async ETTask<DData> CMD_G2G_QUERY_PALYER(PlayerComponent self, DData args)
        {
            Role role = self.Get(args.QueryLong("actor"))?.Role;
            if (role == null)
            {
                return ResponseUtil.CommonError("Role_Not_Exist");
            }
            // dist is this server's App.DistId, not a value read from the role.
            return new DData("n", role.Name, "ic", role.Figure.Icon, "hf", role.Figure.Frame, "dist", App.DistId);
        }
    }
}
