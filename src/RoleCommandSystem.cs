/*
 * Registers client commands by message id and groups play-service proxies by command category.
 * Then picks which proxy handles a category for a given role.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class RoleCommandSystem
    {
        /// <summary>
        /// 登记玩法服务处理的客户端命令，并记下正在登记的服务属于该分类
        /// </summary>
        public static void Register(CommandComponent self, ushort category, ushort msgId, string name)
        {
            self.ServiceCommands[msgId] = new ServiceCommandInfo { Category = category, Name = name };
            PlayServiceComponent services = PlayServiceComponent.Instance;
            // Outside a service registration only the command entry is stored, and no proxy is
            // linked to the category.
            if (services?.Registering == null)
            {
                return;
            }
            if (!services.Categories.TryGetValue(category, out List<IPlayServiceProxy> proxies))
            {
                services.Categories[category] = proxies = new List<IPlayServiceProxy>();
            }
            // Keeps a service that registers several commands in one category from being listed
            // twice.
            if (!proxies.Contains(services.Registering))
            {
                proxies.Add(services.Registering);
            }
        }

        /// <summary>
        /// 为角色处理某分类客户端命令的服务：角色加入的服务（训练营 8100 为 CastleTrainCampInfo.Service），未加入时为第一个
        /// </summary>
        public static IPlayServiceProxy GetHandler(this PlayServiceComponent self, Role role, ushort category)
        {
            if (!self.Categories.TryGetValue(category, out List<IPlayServiceProxy> proxies))
            {
                return null;
            }
            int service = category == 8100 ? role.CastleTrainCampInfo.Service : 0;
            // With no joined service the first registered proxy is used. A joined service that
            // isn't in the list gives null.
            return service == 0 ? proxies[0] : proxies.Find(p => p.Service == service);
        }
    }
}
