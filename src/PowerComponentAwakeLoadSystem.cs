/*
 * Registers awake and load hooks for PowerComponent, each forwarding the component to the matching
 * PowerComponentSystem static method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class PowerComponentAwakeSystem : AwakeSystem<PowerComponent>
    {
        public override void Awake(PowerComponent self)
        {
            PowerComponentSystem.Awake(self);
        }
    }
    [ObjectSystem]
    public class PowerComponentLoadSystem : LoadSystem<PowerComponent>
    {
        public override void Load(PowerComponent self)
        {
            PowerComponentSystem.Load(self);
        }
    }
}
