/*
 * Load-event system that calls PlayServiceComponent's own Load method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class PlayServiceLoadSystem : LoadSystem<PlayServiceComponent>
    {
        public override void Load(PlayServiceComponent self)
        {
            self.Load();
        }
    }
}
