/*
 * A node that writes one value under Key, or under CustomKey when that is set, into the skill's
 * data. The storage depends on the key: a few keys go to the release's data, ReleaseTime goes to
 * the skill's release data, and all others go to the tree's DData. The value type follows from the
 * key. Flags are written as booleans, counters as ints (optionally added or multiplied by the
 * target count), and others as Fix64 values, scaled by ValueType, optionally added to the stored
 * value and capped by FloatLimitValue.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/设置值")]
    public class NPSetValue : NPImpactData
    {
        [Popup(new string[] { "", ImpactKey.IsCrit, ImpactKey.ExtLoopCount, ImpactKey.CustomLastTime, ImpactKey.ReleaseDamage, ImpactKey.ExtDamage, ImpactKey.FixDamageValue, ImpactKey.ExtBuffValue, ImpactKey.ExtBuffValuePercent, ImpactKey.AreaUpdateAbort, ImpactKey.TreeValue, ImpactKey.KillTarget, ImpactKey.Flag, ImpactKey.ActionDataExcuteCount, ImpactKey.ReleaseTime,ImpactKey.CauseSkillDamage },
            new string[] { "无", "暴击", "额外循环次数", "自定义持续时间", "伤害比例", "额外伤害比例", "固定伤害变化值", "额外Buff值", "额外Buff值比例", "停止等待","计数器","击杀敌人","技能标记位","技能执行次数","技能释放时间","技能造成伤害" })]
        [CustomLabel("键")]
        public string Key = "";

        [CustomLabel("自定义键")]
        public string CustomKey = "";

        /// <summary>
        /// A non-empty CustomKey overrides Key.
        /// </summary>
        public bool IsCustom
        {
            get
            {
                return string.IsNullOrEmpty(CustomKey) == false;
            }
        }

        /// <summary>
        /// A custom key makes all three type checks true, and DoArray tests IsBool first, so a
        /// custom key is always written as a boolean.
        /// </summary>
        public bool IsBool
        {
            get
            {
                return IsCustom || Key == ImpactKey.IsCrit || Key == ImpactKey.AreaUpdateAbort || Key == ImpactKey.KillTarget || Key == ImpactKey.Flag;
            }
        }

        public bool IsInt
        {
            get
            {
                return IsCustom ||
                    Key == ImpactKey.ExtLoopCount
                    || Key == ImpactKey.InvokeIndex
                    || Key == ImpactKey.TreeValue
                    || Key == ImpactKey.ActionDataExcuteCount
                    || Key == ImpactKey.CauseSkillDamage;
            }
        }

        /// <summary>
        /// Any preset key that is neither bool nor int is stored as Fix64.
        /// </summary>
        public bool IsFloat
        {
            get
            {
                return IsCustom || !(IsBool || IsInt);
            }
        }

        [Popup(new string[] { "", "MultiTargetsNum", "ShieldCostValue", "ShieldRemainValue", "Crit10", "Crit5" }, new string[] { "无", "x目标数量", "x护盾吸收值", "x护盾剩余值", "x每10%暴击", "x每5%暴击" })]
        [CustomLabel("值类型")]
        public string ValueType = "";

        [Conditional("IsBool", BoolTest.ShowIfTrue)]
        [CustomLabel("值")]
        public bool BoolValue;

        [Conditional("IsInt", BoolTest.ShowIfTrue)]
        [CustomLabel("目标值")]
        public int IntValue;

        [Conditional("IsFloat", BoolTest.ShowIfTrue)]
        [CustomLabel("目标值")]
        public float FloatValue;

        [Conditional("IsFloat", BoolTest.ShowIfTrue)]
        [CustomLabel("目标限制值")]
        public float FloatLimitValue;

        [Conditional("GetShowAdd", BoolTest.ShowIfTrue)]
        [CustomLabel("是否增加")]
        public bool IsAdd;

        public bool GetShowAdd
        {
            get
            {
                return IsInt || IsFloat;
            }
        }

        /// <summary>
        /// Always true, so DoArray gets the whole target list.
        /// </summary>
        public override bool IsArray { get { return true; } }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            string saveKey = CustomKey;
            if (IsCustom == false)
            {
                saveKey = Key;
            }
            // An empty Key with no custom key writes nothing and still succeeds.
            if (string.IsNullOrEmpty(saveKey))
            {
                return true;
            }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            DData recordHolder = runtimeTree.DData;
            switch (saveKey)
            {
                case ImpactKey.ReleaseDamage:
                case ImpactKey.Flag:
                case ImpactKey.ActionDataExcuteCount:
                case ImpactKey.CauseSkillDamage:
                    recordHolder = releaseData;
                    break;
                case ImpactKey.ReleaseTime:
                    recordHolder = releaseData.Query<SkillData>(ImpactKey.SkillData).GetReleaseData();
                    break;
            }
            if (IsBool)
            {
                recordHolder.SetBoolean(saveKey, BoolValue);
            }
            else if (IsInt)
            {
                int value = IntValue;
                if (ValueType == "MultiTargetsNum")
                {
                    // A null target list counts as zero targets, so the stored value becomes 0.
                    // For example, IntValue 2 with 3 targets gives 6.
                    value *= targets?.Length ?? 0;
                }
                if (IsAdd)
                {
                    recordHolder.AddInt(saveKey, value);
                }
                else
                {
                    recordHolder.SetInt(saveKey, value);
                }
            }
            else if (IsFloat)
            {
                Fix64 value = (Fix64)FloatValue;
                switch (ValueType)
                {
                    case "MultiTargetsNum":
                        value = value * (targets?.Length ?? 0);
                        break;
                    case "ShieldCostValue":
                        {
                            int costShield = releaseData.QueryInt("CostShield");
                            // The value is read as a percentage. For example, 20 with CostShield
                            // 500 gives 20 / 100 * 500 = 100.
                            value = (value / 100) * costShield;
                        }
                        break;
                    case "ShieldRemainValue":
                        {
                            int remainShield = releaseData.QueryInt("RemainShield");
                            value = (value / 100) * remainShield;
                        }
                        break;
                    case "Crit10":
                        {
                            // Multiplies by the number of whole tenths of Crit. For example, Crit
                            // 0.3 gives 3, so FloatValue 20 becomes 20 / 100 * 3 = 0.6.
                            int crit10 = (runtimeTree.SubUnit.UnitData.Crit / Fix64.DECIMAL_DOT_1).int_value;
                            value = (value / 100) * crit10;
                        }
                        break;
                    case "Crit5":
                        {
                            int crit5 = (runtimeTree.SubUnit.UnitData.Crit / 0.05f).int_value;
                            value = (value / 100) * crit5;
                        }
                        break;
                }
                if (saveKey == ImpactKey.ReleaseTime)
                {
                    // ReleaseTime is stored as an absolute time: the value is an offset added to
                    // the current FrameTimer.FixedTime.
                    value += battleField.FrameTimer.FixedTime;
                }
                if (IsAdd)
                {
                    value = recordHolder.QueryFix64(saveKey) + value;
                }
                // The cap is applied after the addition. For example, stored 3 plus 2 with a limit
                // of 4 is stored as 4. A limit of 0 or less means no cap.
                if (FloatLimitValue > 0 && value > (Fix64)FloatLimitValue)
                {
                    value = (Fix64)FloatLimitValue;
                }
                recordHolder.SetFix64(saveKey, value);
            }
            return true;
        }
    }
}
