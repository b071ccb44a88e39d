/*
 * A node that sets a living unit's state and can attach an end callback. For attack, move and
 * skill, a non-empty RealAnim is stored as the motion override in BattleData and cleared again
 * when the state ends. IsAuto adds a return to Idle on end, unless the unit has died by then.
 * IsSelf turns on IsSelfTarget.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/设置单位状态")]
    public class NPSetUnitState : NPImpactData
    {
        [Popup(new int[] { 1, 2, 3, 4, 5 }
            , new string[] { "待机", "移动", "攻击", "技能", "死亡" })]
        [CustomLabel("状态")]
        public int State = 1;

        [CustomLabel("是否回到待机")]
        public bool IsAuto;

        [CustomLabel("实际动画名")]
        public string RealAnim;

        [CustomLabel("是否释放者")]
        public bool IsSelf;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return true;
            }
            Action onEnd = null;
            string animKey = string.Empty;
            // Idle and death ignore RealAnim, because animKey stays empty for them.
            if (string.IsNullOrEmpty(RealAnim) == false)
            {
                switch (State)
                {
                    case (int)UnitState.Attack:
                        animKey = BattleDataKey.Motion_Attack;
                        break;
                    case (int)UnitState.Move:
                        animKey = BattleDataKey.Motion_Move;
                        break;
                    case (int)UnitState.Skill:
                        animKey = BattleDataKey.Motion_Skill;
                        break;
                }
            }
            if (string.IsNullOrEmpty(animKey) == false)
            {
                target.BattleData.SetOther(animKey, RealAnim);
                // The callback clears the same key that was set, so the override does not outlast
                // this state.
                onEnd += new Action(() =>
                {
                    target.BattleData.SetOther(animKey, string.Empty);
                });
            }
            if (IsAuto)
            {
                // Added after the clearing callback, so both run when the state ends. The IsDie
                // check keeps a dead unit from being set back to Idle.
                onEnd += new Action(() =>
                {
                    if (target.IsDie == false)
                    {
                        target.SetUnitState(UnitState.Idle);
                    }
                });
            }
            // When neither option applies, onEnd stays null.
            target.SetUnitState((UnitState)State, onEnd);
            return true;
        }
    }
}
