/*
 * Singleton holding an int-keyed proxy map and the service data map. The proxy map is a
 * SortedDictionary, so enumeration runs in ascending key order.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 区域服上的玩法服务代理与它们的数据
    /// </summary>
    public class AreaPlayServiceComponent : SingleComponent<AreaPlayServiceComponent>
    {
        public readonly SortedDictionary<int, IPlayServiceProxy> Proxies = new SortedDictionary<int, IPlayServiceProxy>();

        /// <summary>
        /// 服务编号 → 服务数据
        /// </summary>
        public readonly Dictionary<int, IPlayService> Services = new Dictionary<int, IPlayService>();
    }
}
