/*
 * Battle tip node whose fields set the tip type, text, unit-name inclusion, duration and clearing.
 * DoArray does nothing on a logic-only battlefield. Otherwise it starts DoSub over the result of
 * D_ExecuteArray without awaiting it, then reports success at once.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/战斗提示")]
    public class NPBattleTip : NPImpactData
    {
        [Popup(new string[] { "CommonTip", "BossMainSkill" }, new string[] { "通用", "主技能冷却" })]
        [CustomLabel("类型")]
        public string Type;

        [CustomLabel("提示")]
        public string Tip;

        [CustomLabel("带单位名")]
        public bool WithName;

        [CustomLabel("时长")]
        public float Time;

        [CustomLabel("是否清除")]
        public bool IsClear;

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
