/*
 * Death display node. It can mark a "DeadDisplay" flag on the target's battle data, wait out the
 * death animation for a dead target, and then optionally clear the flag.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/死亡表现")]
    public class NPDeadDisplay: NPImpactData
    {
        [CustomLabel("自定义动画")]
        public string CustomAnim;
        
        [CustomLabel("动画时长")]
        public float AnimTime = 0;
        
        [CustomLabel("是否循环")]
        public bool IsLoop;
        
        [CustomLabel("不等待结束")]
        public bool NoWait;

        [CustomLabel("不播放动画")]
        public bool NoPlay;

        [CustomLabel("是否缓存")]
        public bool IsCache;

        [CustomLabel("是否释放")]
        public bool IsRelease;

        [CustomLabel("释放延迟")]
        public float ReleaseTime;

        [CustomLabel("是否释放者")]
        public bool IsSelf;
        
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.UnitData == null)
                return true;
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            // The flag is set before the death check, so a living target is still marked even
            // though the method returns right after.
            if(IsCache)
            {
                target.UnitData.BattleData.SetBoolean("DeadDisplay", true);
            }
            if(target.IsDie == false)
            {
                return true;
            }
            // A positive AnimTime is used as given. Otherwise the length of CustomAnim is used, so
            // AnimTime 0 with a 1.2-second animation waits 1.2 seconds. Nothing is awaited when
            // both are zero.
            if(!NoWait)
            {
                float waitTime = AnimTime;
                if(waitTime <= 0)
                {                    
                    waitTime += target.GetAnimTime(CustomAnim);
                }
                if(waitTime > 0)
                {
                    await tree.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(waitTime));
                    // If the node becomes unavailable during the wait, it fails and skips the
                    // release below, so the flag stays set.
                    if(UnAvailable)
                    {
                        return false;
                    }
                }
            }
            if(IsRelease)
            {
                target.UnitData.BattleData.RemoveOther("DeadDisplay");
            }

            return true;
        }
    }   
}
