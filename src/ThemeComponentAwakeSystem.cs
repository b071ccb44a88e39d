/*
 * Handles the awake step for a ThemeComponent by calling that component's own Awake method.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ThemeComponentAwakeSystem : AwakeSystem<ThemeComponent>
    {
        public override void Awake(ThemeComponent self)
        {
            self.Awake();
        }
    }
}
