using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 重载：区域服各代理重新读取配置
    /// </summary>
    [ObjectSystem]
    public class AreaPlayServiceLoadSystem : LoadSystem<AreaPlayServiceComponent>
    {
        /// <summary>
        /// Runs when the component's Load event fires, calling Reload on every registered proxy in
        /// turn.
        /// </summary>
        public override void Load(AreaPlayServiceComponent self)
        {
            foreach (IPlayServiceProxy proxy in self.Proxies.Values)
            {
                proxy.Reload();
            }
        }
    }
}
