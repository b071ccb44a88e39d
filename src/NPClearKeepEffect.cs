/*
 * Node for clearing kept effects. On a battlefield that is not logic-only it starts DoSub over the
 * result of D_ExecuteArray without awaiting it, and it returns true in every case.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/清除特效")]
    public class NPClearKeepEffect: NPImpactData
    {        
        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (!battleField.IsLogic)
                DoSub(battleField, D_ExecuteArray(battleField, releaseID, targets), ReleaseId).Coroutine();
            await ETTask.CompletedTask;
            return true;
        }
    }
}
