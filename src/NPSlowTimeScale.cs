/*
 * Switches the battlefield's slow time scale according to IsSlow, then keeps the node running for
 * Time on the frame timer. Unlike the display nodes, it also does this on logic-only battlefields.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/战斗速度变慢")]
    public class NPSlowTimeScale : NPImpactData
    {
        [CustomLabel("是否变慢")]
        public bool IsSlow;

        [CustomLabel("变慢时长")]
        public float Time = 0.3f;

        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            battleField.SlowTimeScale(IsSlow);
            await battleField.FrameTimer.WaitAsync(FixHelper.MilliSec(Time));
            await ETTask.CompletedTask;
            return true;
        }
    }
}
