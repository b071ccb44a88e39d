/*
 * Registers ThemeComponent for two triggers: on hot reload it calls ThemeComponentSystem.Load with
 * true, and on entering the world it passes the entering role to the singleton component's
 * OnEnterWorld.
 */
using ETModel;
using System;

namespace ETHotfix
{
    #region 系统
    [ObjectSystem]
    public class ThemeComponentLoadSystem : LoadSystem<ThemeComponent>
    {
        public override void Load(ThemeComponent self)
        {
            ThemeComponentSystem.Load(self, true);
        }
    }
    #endregion

    #region 事件
    [AsyncEvent]
    public class EnterWorld_Theme : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            ThemeComponent self = SingleComponent<ThemeComponent>.Instance;
            ThemeComponentSystem.OnEnterWorld(self, arg.Role);

            // The work runs synchronously, so a completed task is awaited only to satisfy the
            // async event signature.
            await ETTask.CompletedTask;
        }
    }
    #endregion
}
