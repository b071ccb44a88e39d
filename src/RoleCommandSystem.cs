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
            if (services?.Registering == null)
            {
                return;
            }
            if (!services.Categories.TryGetValue(category, out List<IPlayServiceProxy> proxies))
            {
                services.Categories[category] = proxies = new List<IPlayServiceProxy>();
            }
            if (!proxies.Contains(services.Registering))
            {
                proxies.Add(services.Registering);
            }
        }
    }
}
