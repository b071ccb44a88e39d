/*
 * Runs queued role actions one at a time, in the order they were added. Add enqueues an action and
 * starts the runner only if it isn't already running, and the runner awaits each action before
 * dequeuing the next. Synchronous actions are wrapped as already-completed tasks so that both
 * kinds share one queue.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色行为：按加入的顺序逐个执行（异步的等它完成再执行下一个）
    /// </summary>
    public static class RoleActionComponentSystem
    {
        public static void Add(this RoleActionComponent self, Action<Role> action, string actionName)
        {
            self.Add(role =>
            {
                action(role);
                return ETTask.CompletedTask;
            }, actionName);
        }

        public static void Add(this RoleActionComponent self, Func<Role, ETTask> action, string actionName)
        {
            self.Actions.Enqueue((action, actionName));
            if (!self.IsRunning)
            {
                self.RunAsync().Coroutine();
            }
        }

        private static async ETTask RunAsync(this RoleActionComponent self)
        {
            self.IsRunning = true;
            // The loop stops once the component is disposed, even if actions are still queued.
            while (self.Actions.Count > 0 && !self.IsDisposed)
            {
                (Func<Role, ETTask> action, string actionName) = self.Actions.Dequeue();
                try
                {
                    await action(self.GetParent<Player>().Role);
                }
                catch (Exception e)
                {
                    // A failing action is logged and the loop continues, so one error doesn't
                    // stall later actions.
                    Log.Error($"角色行为 {actionName} 出错: {e}");
                }
            }
            self.IsRunning = false;
        }
    }
}
