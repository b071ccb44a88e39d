/*
 * Behaviour-tree action that waits on the skill helper's need trigger. OnFunc2 fails when the
 * owning tree has no skill config or sub-unit, succeeds once Trigger_Need returns true, and
 * otherwise returns Progress so the node keeps running.
 */
using System;
using ETModel;
using NPBehave;
using Action = NPBehave.Action;

namespace ETHotfix
{
    [System.Serializable]
    public class NPNeedTrigger : ANPActionData
    {
        public override Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }

        public Action.Result OnFunc2(bool isStop)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            var subUnit = runtimeTree?.SubUnit;
            if (runtimeTree?.SkillConfig == null || subUnit == null) return Action.Result.Failed;
            var isTriggered = SingleComponent<SkillHelper>.Instance.Trigger_Need(runtimeTree);
            if (isTriggered)
                return Action.Result.Success;
            return Action.Result.Progress;
        }
    }
}
