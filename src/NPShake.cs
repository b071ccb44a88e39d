/*
 * Shake node with a duration field. On a battlefield that is not logic-only it starts DoSub over
 * the result of D_ExecuteArray without awaiting it, and it always returns true.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/震动")]
    public class NPShake : NPImpactData
    {
        [CustomLabel("时长")]
        public float Time;

        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (!battleField.IsLogic)
            {
                DoSub(battleField, D_ExecuteArray(battleField, releaseID, targets), ReleaseId).Coroutine();
            }
            await ETTask.CompletedTask;
            return true;
        }
    }
}
