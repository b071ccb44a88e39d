/*
 * Builds DrawHelper's pools from config as soon as it awakes.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class DrawHelperAwakeSystem : AwakeSystem<DrawHelper>
    {
        public override void Awake(DrawHelper self)
        {
            self.Load();
        }
    }
}
