/*
 * A node that changes a unit's battlefield state according to State. The first switch handles the
 * effect-count limit (10) and the revive flags (13, 14), and runs even for dead units. The second
 * switch handles entering or leaving the field, custom AI, the CantRelease counter and switching
 * between air and ground, and runs only for living targets. States 6, 7, 11 and 12 match neither
 * switch and do nothing here.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/单位战场状态")]
    public class NPSetUnitBattleFieldState : NPImpactData
    {
        [Popup(new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 ,12, 13, 14 }
            , new string[] { "进入战场", "离开战场", "自定义AI", "取消自定义AI", "禁止释放技能", "取消禁止释放技能", "隐藏其它条", "显示其它条", "切换空中单位", "切换地面单位" ,"技能整场生效次数", "隐藏血条特效", "显示血条特效", "正在复活", "延迟复活"})]
        [CustomLabel("状态")]
        public int State;

        [CustomLabel("是否释放者")]
        public bool IsSelf;

        /// <summary>
        /// The bool Value is shown for states 13 and above, which only states 13 and 14 use.
        /// </summary>
        public bool IsValue
        {
            get
            {
                return State >= 13;
            }
        }
        public bool IsIntValue
        {
            get
            {
                return State == 10;
            }
        }

        [Conditional("IsValue", BoolTest.ShowIfTrue)]
        [CustomLabel("值")]
        public bool Value;

        [Conditional("IsIntValue", BoolTest.ShowIfTrue)]
        [CustomLabel("值")]
        public int IntValue;

        protected override void OnInit()
        {
            // State 10 always targets the releaser, whatever IsSelf says.
            IsSelfTarget = IsSelf || State == 10;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)
            {
                return true;
            }
            switch (State)
            {
                case 10:
                    // A count of 0 or less is treated as 1.
                    int effectTimes = IntValue > 0 ? IntValue : 1;
                    // A true result disables the whole skill's release data. A null SubUnit or
                    // BattleData gives no result, so nothing is disabled.
                    if (RuntimeTree.SubUnit?.BattleData?.UpdateSkillEffectTimes(RuntimeTree.SkillConfig.Id, effectTimes) == true)
                    {// 整场生效次数已达
                        if (UnAvailable)
                        {
                            return false;
                        }
                        DData releaseData = battleField.SkillRelease.Get(releaseID);
                        SkillData skillData = releaseData.Query<SkillData>(ImpactKey.SkillData);
                        skillData.GetReleaseData().SetBoolean(ImpactKey.Disable, true);
                    }
                    break;
                case 13:
                    target.InRelive = Value;
                    break;
                case 14:
                    target.BattleData?.SetBoolean(BattleDataKey.DelayRelive, Value);
                    break;
            }
            // Dead targets stop here, after the revive flags are set, because those must also
            // reach dead units.
            if (target.IsDie)
            {
                return true;
            }
            switch (State)
            {
                // Entering and leaving are mirror images: leaving adds a can-select hold, turns on
                // custom AI and adds 1 to CantRelease, and entering undoes each of these.
                case 0:
                    target.ReleaseCanSelect(-1);
                    target.RefreshCustomAI();
                    target.UnitData.BattleData.CantRelease -= 1;
                    break;
                case 1:
                    target.AddCanSelect();
                    target.RefreshCustomAI(true);
                    target.UnitData.BattleData.CantRelease += 1;
                    break;
                case 2:
                    target.RefreshCustomAI(true);
                    break;
                case 3:
                    target.RefreshCustomAI();
                    break;
                case 4:
                    // CantRelease works as a counter, so every 4 needs a matching 5 to let the
                    // unit release skills again.
                    target.UnitData.BattleData.CantRelease += 1;
                    break;
                case 5:
                    target.UnitData.BattleData.CantRelease -= 1;
                    break;
                case 8:
                    target.BattleField.BattleUnit.ChangeSite(target, UnitSite.Air);
                    break;
                case 9:
                    target.BattleField.BattleUnit.ChangeSite(target, UnitSite.Land);
                    break;
            }
            return true;
        }
    }
}
