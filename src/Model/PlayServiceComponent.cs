using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 游戏服上的玩法服务代理
    /// </summary>
    public class PlayServiceComponent : SingleComponent<PlayServiceComponent>
    {
        /// <summary>
        /// 服务编号 → 代理
        /// </summary>
        public readonly SortedDictionary<int, IPlayServiceProxy> Proxies = new SortedDictionary<int, IPlayServiceProxy>();

        /// <summary>
        /// 客户端命令分类 → 登记了该分类命令的代理（按服务编号）
        /// </summary>
        public readonly Dictionary<ushort, List<IPlayServiceProxy>> Categories = new Dictionary<ushort, List<IPlayServiceProxy>>();

        /// <summary>
        /// 正在登记命令的代理
        /// </summary>
        public IPlayServiceProxy Registering;
    }
}
