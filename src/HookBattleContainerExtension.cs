/*
 * Looks up or creates a hook battle entry per battle type, and finishes every started entry in a
 * container; the leave-world event handler runs that finish step for the leaving role.
 */
using ETModel;

namespace ETHotfix
{
    public static class HookBattleContainerExtension 
    {
        public static HookBattleEns TryGet(this HookBattleContainer self,int battleType)
        {
            var ens = self.Get(battleType);
            if (ens == null) 
            {
                // On a miss, creates one keyed by the type's string with fresh DData.
                ens = self.New(battleType.ToString(),new DData()) as HookBattleEns;
            }
            return ens;
        }

        public static async ETTask FinishAllHookBattle(this HookBattleContainer self)
        {
            foreach (HookBattleEns ens in self.Values)
            {
                if (ens.BeginTime > 0) 
                {
                    await ens.FinishHookBattle();
                }
            }
        }
    }

    /// <summary>
    /// 离开世界
    /// </summary>
    [AsyncEvent]
    public class LeaveWorld_HookBattle : AAsyncEvent<AsyncEvent.LeaveWorld>
    {
        protected override async ETTask Run(AsyncEvent.LeaveWorld arg)
        {
            // Null when the role or its container is missing, so nothing is awaited.
            ETTask task = arg.Role?.HookBattles?.FinishAllHookBattle();
            if (task != null)
            {
                await task;
            }
            await ETTask.CompletedTask;
        }
    }
}
