/*
 * On leaving the world, refreshes the player's push notifications; a role with no player is
 * skipped.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 下线：按当前状态安排各功能的推送提醒
    /// </summary>
    [AsyncEvent]
    public class LeaveWorld_Push : AAsyncEvent<AsyncEvent.LeaveWorld>
    {
        protected override async ETTask Run(AsyncEvent.LeaveWorld arg)
        {
            arg.Role.Player?.UpdatePushNotification();
        }
    }
}
