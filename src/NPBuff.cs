/*
 * A behaviour-tree node that puts a buff on a living target while a skill is being released.
 * Execute first applies an optional monster-type filter read from the skill's extra data. With a
 * positive BuffId it goes to InitBuff, which builds the buff from the config row and this node's
 * numeric fields. Otherwise it hands the skill data to SkillHelper.AddBuff. The Id fixed in OnInit
 * becomes the buff's key on the target, so a later run finds that buff and takes the
 * BuffHelper.AddBuff overload by id instead of creating a new one.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("98_废弃/oldBuff")]
    public class NPBuff : NPImpactData
    {
        /// <summary>
        /// Key of the buff this node creates on a target; it is shared by every run of this node so
        /// later runs can find the same buff.
        /// </summary>
        [CustomLabel("唯一ID")]
        public long Id;

        [ChangeTrigger("OnIdChange")]
        public int BuffId;

        [Popup("GetBuffSelectTypes", true)]
        [ChangeTrigger("OnTypeSelected")]
        [CustomLabel("可选类型")]
        public int SelectType;

        [CustomLabel("数值")]
        public float Value;

        [CustomLabel("概率")]
        public float Prop;

        [CustomLabel("范围")]
        public float Area;

        [CustomLabel("伤害比例")]
        public float DamagePercent;

        [CustomLabel("持续时间")]
        public float LastTime;

        [CustomLabel("最大层数")]
        public int MaxCount;

        [CustomLabel("界限值")]
        public float CheckLine;

        /// <summary>
        /// Supplies the choices for the SelectType popup.
        /// </summary>
        public PopupValues<int> GetBuffSelectTypes { get { return BehaviourHelper.BuffSelectTypes; } }

        /// <summary>
        /// Mirrors ExistCheckLine, so the two can only differ if this getter changes.
        /// </summary>
        public bool ExistOther
        {
            get
            {
                return ExistCheckLine;
            }
        }

        public bool ExistCheckLine
        {
            get
            {
                // A fixed list: only these four buff ids report a check line.
                return BuffId == 85 || BuffId == 86 || BuffId == 87 || BuffId == 88;
            }
        }

        private void OnIdChange(int from, int to) { }

        /// <summary>
        /// Copies the popup choice into BuffId, so picking a type is the same as typing the id;
        /// nothing happens when the selection did not change.
        /// </summary>
        private void OnTypeSelected(int from, int to)
        {
            if (from == to)
            {
                return;
            }
            OnIdChange(BuffId, SelectType);
            BuffId = SelectType;
        }

        protected override void OnInit()
        {
            // Only assigns when zero, so an Id already saved with the tree keeps its value across
            // initialisations.
            if (Id == 0)
            {
                Id = RuntimeTree.GetUniqueId();
            }
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            // A missing or dead target counts as success so the tree goes on, while UnAvailable
            // returns false.
            if (target == null || target.IsDie)
            {
                return true;
            }
            if (UnAvailable)
            {
                return false;
            }
            DData releaseData = battleField.SkillRelease.Get(releaseID);
            SkillData skillData = releaseData.Query<SkillData>(ImpactKey.SkillData);
            //怪物类别判断
            int monsterType = skillData.Other.QueryInt("BuffMonsterType");
            // A value of 0 or less means no filter. For example, 2 lets only units whose
            // MonsterType equals (MonsterType)2 through, and others are skipped with success.
            if (monsterType > 0 && target.RefData.MonsterType != (MonsterType)monsterType)
            {
                return true;
            }

            // BuffId of 0 or less means this node has no buff of its own and the skill data
            // decides.
            if (BuffId > 0)
            {
                InitBuff(skillData, target);
            }
            else
            {
                SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID);
            }
            await ETTask.CompletedTask;
            return true;
        }

        private void InitBuff(SkillData skillData, SubUnit target)
        {
            UnitBuffConfig config = UnitBuffConfigCategory.Instance.Get(BuffId);
            if (config == null)
            {
                Log.Error($"配置了无效的BuffID: {BuffId}");
                return;
            }

            // While Id is still zero, the skill's SkillID is the key, so all such nodes of one
            // skill share one buff on the target.
            long id = Id;
            if (id == 0)
            {
                id = skillData.SkillID;
            }
            BuffData existData = target.BuffComponent.GetBuff(id);
            // An existing buff with this key goes through the id-based AddBuff with the skill's
            // unit as source, and none of this node's values are applied again.
            if (existData != null)
            {
                SingleComponent<BuffHelper>.Instance.AddBuff(BuffId, target, skillData.Unit, id);
            }
            else
            {
                BuffData buffData = BuffData.Create(config);
                buffData.FromSkillRelease = skillData.ReleaseID;
                buffData.Id = id;
                buffData.Value = (Fix64)Value;
                buffData.Prob = (Fix64)Prop;
                buffData.Area = (Fix64)Area;
                buffData.DamagePercent = (Fix64)DamagePercent;
                buffData.LastTime = (Fix64)LastTime;
                // MaxCount and CheckLine only override when positive. For example, MaxCount 0
                // keeps whatever BuffData.Create took from the config.
                if (MaxCount > 0)
                {
                    buffData.MaxCount = MaxCount;
                }
                if (CheckLine > 0)
                {
                    // Other is replaced by a new DData that holds only the LowHpLine value.
                    buffData.Other = new DData();
                    buffData.Other.SetFix64(BuffData.LowHpLine, (Fix64)CheckLine);
                }

                SingleComponent<BuffHelper>.Instance.AddBuff(buffData, target, skillData.Unit);
            }
        }
    }
}
