/*
 * A data node that works out a number from a unit and writes it under the Type key of the tree's
 * DData. DoArray runs first. It counts the targets for averaging, clears the stored value unless
 * IsAdd is set, and picks the units: the releaser, the tree's single impact target, every target,
 * or only the first. Each unit is passed to DoTarget. Execute computes the value for one unit from
 * ValueType, divides it by the target count when averaging, and applies Percent and IsPercent.
 * SetValue then adds it to the stored value, except RecordBuffId, which is always overwritten.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/记录值")]
    public class NPRecordValue: NPImpactData
    {
        [Popup(new string[] { "RecordBuffId", "RecordBuffValue", "RecordDamageValue", "RecordCureValue" }
            , new string[] { "BuffId", "Buff", "伤害", "治疗" })]
        [CustomLabel("类型")]
        public string Type = "RecordBuffValue";

        [Popup(new int[] { 1, 99001, 99002, 99006, 99007, 99083, 2, 3, 4, 5, 6, 7, 8, 9 }
            , new string[] { "释放者对目标伤害", "总血量", "攻击", "物防", "魔防", "暴击", "剩余护盾值", "技能造成伤害", "累计值", "溢出治疗值", "层数护盾", "Buff层数", "属性值", "减免值" })]
        [CustomLabel("值类型")]
        public int ValueType = 1;

        [Conditional("ShowValue", BoolTest.ShowIfTrue)]
        [CustomLabel("值")]
        public float Value;

        [Conditional("ShowIntValue", BoolTest.ShowIfTrue)]
        [CustomLabel("值")]
        public int IntValue;

        [Conditional("ShowStrValue", BoolTest.ShowIfTrue)]
        [CustomLabel("键值")]
        public string StrValue;

        [CustomLabel("值比例")]
        public float Percent;

        [CustomLabel("是否百分比")]
        public bool IsPercent = false;

        [CustomLabel("是否叠加")]
        public bool IsAdd = false;

        [CustomLabel("是否所有目标")]
        public bool IsAll = false;

        [CustomLabel("是否平分目标")]
        public bool IsAverage = false;

        [CustomLabel("是否包含死亡")]
        public bool IsContainDie = false;

        [CustomLabel("是否释放者")]
        public bool IsSelf = false;

        /// <summary>
        /// The target count from the last DoArray call. Execute reads it only when IsAverage is
        /// set, so its value depends on DoArray having run for the same batch.
        /// </summary>
        private int m_TargetNum;

        /// <summary>
        /// The Value field appears in the editor only for the fixed-value type 4.
        /// </summary>
        public bool ShowValue
        {
            get
            {
                return ValueType == 4;
            }
        }
        /// <summary>
        /// IntValue is the buff id for type 7 and the attribute group id for type 8.
        /// </summary>
        public bool ShowIntValue
        {
            get
            {
                return ValueType == 7 || ValueType == 8;
            }
        }
        public bool ShowStrValue
        {
            get
            {
                return ValueType == 8;
            }
        }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targetIds)
        {
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            // Stays 1 when the tree aims at a single impact target or there are no targets, which
            // keeps the later division from dividing by zero.
            m_TargetNum = 1;
            if (runtimeTree.DData.QueryBoolean(ImpactKey.ImpactTarget) == false && targetIds != null && targetIds.Count > 0)
            {
                m_TargetNum = targetIds.Count;
            }
            // Without IsAdd the stored value is set to zero once per batch, so the per-target
            // additions in Execute total this run only. With IsAdd the totals carry over between
            // runs.
            if (IsAdd == false)
            {
                SetValue(GetData(battleField, releaseID), Fix64.zero, true);
            }
            // The releaser alone is used, whatever targetIds holds.
            if (IsSelf)
            {
                return await DoTarget(battleField, releaseID, runtimeTree.SubUnit);
            }
            if (runtimeTree.DData.QueryBoolean(ImpactKey.ImpactTarget) == true)
            {
                long target = runtimeTree.DData.QueryLong(ImpactKey.Target);
                return await DoTarget(battleField, releaseID, battleField.GetUnit(target));
            }
            if (targetIds == null || targetIds.Count == 0)
            {
                return true;
            }
            // With IsAll, the first unit whose DoTarget returns false stops the loop and fails the
            // node. Otherwise only the first id is used.
            if (IsAll)
            {
                for (int i = 0; i < targetIds.Count; i++)
                {
                    if (await DoTarget(battleField, releaseID, battleField.GetUnit(targetIds[i])) == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            return await DoTarget(battleField, releaseID, battleField.GetUnit(targetIds[0]));
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (UnAvailable)
            {
                return false;
            }
            if (target == null)
            {
                return true;
            }
            // GetData ignores its arguments and returns the tree's DData.
            DData recordHolder = GetData(battleField, releaseID);
            if (recordHolder == null)
            {
                return true;
            }
            if (IsContainDie == false && target.IsDie)
            {
                return true;
            }

            // For example, with IsAverage, 3 targets and a damage of 300 for one target, that
            // target adds 100.
            int targetNum = IsAverage ? m_TargetNum : 1;
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            Fix64 value = Fix64.zero;
            // Types 99001 and above are passed as the attribute key to UnitHelper.GetRealValue.
            // Lower types are handled by the switch, and unknown ones stay zero.
            if (this.ValueType > 99001 - 1)
            {
                value = SingleComponent<UnitHelper>.Instance.GetRealValue(target.UnitData, (Fix64)this.ValueType);
            }
            else
            {
                switch (this.ValueType)
                {
                    case 1:
                        value = (Fix64)tree.SubUnit.GetDamageEx(target.Id);
                        break;
                    case 2:
                        value = (Fix64)target.UnitData.Shield.TotalRemainShield;
                        break;
                    case 3:
                        DData releaseData = battleField.SkillRelease.Get(releaseID);
                        // Missing release data or a missing entry both give zero.
                        value = (Fix64)(releaseData?.QueryInt(ImpactKey.CauseSkillDamage, 0) ?? 0);
                        break;
                    case 4:
                    {
                        value = (Fix64)Value;
                        break;
                    }
                    case 5:
                        value = (Fix64)tree.DData.QueryInt(ImpactKey.OverCure, 0);
                        break;
                    case 6:
                        value = (Fix64)target.UnitData.Floor;
                        // For RecordBuffId, the fixed offset 322 is added to the target's Floor
                        // value.
                        if (Type == "RecordBuffId")
                        {
                            value += 322;
                        }
                        break;
                    case 7:
                        BuffData buffData = target.BuffComponent.GetBuff(IntValue);
                        // Gives the buff's stack count, or zero when the target lacks buff
                        // IntValue.
                        value = buffData != null ? (Fix64)buffData.RefCounter.RefCount : Fix64.zero;
                        break;
                    case 8:
                        if (target.BattleData == null)
                        {
                            value = Fix64.zero;
                            break;
                        }
                        // Keys unknown to GlobalAttrHelper are read straight from BattleData.
                        // Known ones come from the skill attribute group keyed by IntValue, and
                        // are scaled by one when the config marks them IsValue, otherwise by
                        // hundred. Any null along the way gives zero.
                        if (SingleComponent<GlobalAttrHelper>.Instance.ExistKey(StrValue) == false)
                        {
                            value = target.BattleData.QueryFix64(StrValue);
                            break;
                        }
                        AttrConfig config = AttrConfigCategory.Instance.GetConfig(StrValue);
                        bool isValue = config?.IsValue == true;
                        long attrKey = AttrType.BuildKey((int)DataKeyType.Skill, IntValue);

                        value = ((isValue ? Fix64.one : Fix64.hundred) * target.BattleData.Groups?.GetGroup(attrKey)?.GetValue(StrValue)) ?? Fix64.zero;
                        break;
                    case 9:
                        value = tree.DData.QueryFix64(ImpactKey.ReduceValue);
                        break;
                }
            }
            // The order is division, then Percent, then IsPercent. For example, 300 over 3 targets
            // is 100, Percent 50 makes it 50, and IsPercent then multiplies by Fix64.hundred.
            value /= targetNum;
            if (Percent != 0)
            {
                value *= Percent / 100f;
            }
            if (IsPercent)
            {
                value *= Fix64.hundred;
            }
            SetValue(recordHolder, value, false);
            return true;
        }

        /// <summary>
        /// With isInit the value is set, otherwise it is added. Null data is ignored.
        /// </summary>
        private void SetValue(DData data, Fix64 value, bool isInit)
        {
            if (data == null)
            {
                return;
            }
            // RecordBuffId is stored as an int and overwritten on every call, so neither isInit
            // nor previous values matter.
            if (Type == "RecordBuffId")
            {
                data.SetInt(Type, value.int_value);
                return;
            }
            if (isInit)
            {
                data.SetFix64(Type, value);                
            }
            else
            {
                data.AddFix64(Type, value);
            }
        }


        private DData GetData(BaseBattleField battleField,long releaseID)
        {
            return RuntimeTree.DData;
        }
    }
}
