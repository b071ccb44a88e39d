/*
 * Plays an animation on the target's skeleton and, unless NoWait is set, keeps the node running
 * until the animation's time has passed. A null or dead target succeeds at once.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/播放动画")]
    public class NPPlayAnim: NPImpactData
    {
        [Popup(new string[] { "Idle", "Move", "Attack", "Skill", "Die", "Idle2", "Move2", "Attack2", "Attack3", "Skill1", "Skill2", "Skill3", "SkillAtk1","SkillAtk2","Appear","Jump" },
            new string[] { "待机", "移动", "攻击", "技能", "死亡", "待机2", "移动2", "攻击2", "攻击3", "技能1", "技能2", "技能3", "技能攻击1", "技能攻击2", "出现", "跳跃" })]
        [CustomLabel("动画名称")]
        public string AnimName = "Idle";

        [CustomLabel("自定义动画")]
        public string CustomAnim;
        
        [CustomLabel("动画时长")]
        public float AnimTime = 0;
        
        [CustomLabel("是否循环")]
        public bool IsLoop;
        
        [CustomLabel("是否回到待机")]
        public bool IsAuto;
        
        [CustomLabel("不等待结束")]
        public bool NoWait;

        [CustomLabel("不播放动画")]
        public bool NoPlay;

        [CustomLabel("是否释放者")]
        public bool IsSelf;
        
        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if(target == null)
            {
                return true;
            }
            if(target.IsDie)
            {
                return true;
            }
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            // A non-empty CustomAnim overrides the popup choice in AnimName.
            string anim = CustomAnim;
            if(string.IsNullOrEmpty(anim))
            {
                anim = AnimName;
            }
            float waitTime = AnimTime;
            // A positive AnimTime is used as given. Otherwise the named animation's length is
            // looked up, and with NoWait no lookup is made.
            if(!NoWait && waitTime <= 0)
            {
                waitTime += target.GetAnimTime(anim);
            }            
            // NoPlay skips only the playing; the wait below still runs.
            if(!NoPlay)
            {
                Action cb = null;
                // With IsAuto, a callback handed to Play returns the unit to Idle unless it has
                // died by then.
                if(IsAuto)
                {
                    cb = () => 
                    {
                        if(!target.IsDie)
                        {
                            target.SetUnitState(UnitState.Idle);
                        }
                    };
                }
                // A target without a SpineBone plays nothing but is still waited on.
                target.SpineBone?.Play(anim, 1, cb, IsLoop);
            }

            if(!NoWait && waitTime > 0)
            {
                await tree.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(waitTime));
            }
            return true;
        }
    }   
}
