/*
 * Sound node with an audio id and a delay. On a battlefield that is not logic-only it starts DoSub
 * over the result of D_ExecuteArray without awaiting it, and it returns true in every case.
 */
using System;
using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/播放音效")]
    public class NPPlaySound : NPImpactData
    {
        [CustomLabel("音效ID")]
        public int AudioID;
        [CustomLabel("延迟")]
        public float Delay;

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
