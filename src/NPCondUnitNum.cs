/*
 * Condition nodes that test a unit count per camp, race, a chosen state key, unit type and wave
 * number. Most read a value from the battlefield, the target or the release record and pass it
 * with the configured value to the inherited CheckValue. NPCondUnitType instead does its own
 * matching and inverts the result unless Operator is "Equal". Nodes with IsArray set are evaluated
 * once over the target list in DoArray; the others are evaluated per target in Execute, where a
 * null target fails.
 */
using System;
using ETModel;

using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("单位数量")]
    public class NPCondUnitNum: NPBaseCondition
    {
        /// <summary>
        /// The editor stores these raw integers. Both 0 and any value not matched in DoArray fall
        /// through to the whole-camp count.
        /// </summary>
        [Popup(new int[] { 0, 51, 2, 1 }, new string[] { "无", "英雄", "英灵", "先锋" })]
        [CustomLabel("类型")]
        public int Type;

        [CustomLabel("己方阵营")]
        public bool IsSelfCamp;
        
        [CustomLabel("数量")]
        public int Num;

        protected override bool GetShowSelf => false;

        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {            
            // An unavailable node fails before any count is taken.
            if (UnAvailable)
            {
                return false;
            }
            // When the tree's unit is not an enemy, IsSelfCamp true gives isPlayer true; when the
            // unit is an enemy, the result flips. In both cases IsSelfCamp selects the owner's own
            // side.
            bool isPlayer = IsSelfCamp == !RuntimeTree.SubUnit.IsEnemy;
            int count = 0;
            switch(Type)
            {
                case 2:
                    // A missing team gives a count of 0 rather than an error.
                    count = battleField.GetTeam(isPlayer)?.GetBattleGuardsCount() ?? 0;
                    break;
                case 1:
                    count = battleField.GetTeam(isPlayer)?.GetBattleLeadersCount() ?? 0;
                    break;
                case 51:
                    count = battleField.GetTeam(isPlayer)?.GetBattleHerosCount() ?? 0;
                    break;
                default:
                    count = battleField.BattleInfo.GetAllNum(isPlayer);
                    break;
            }
            return CheckValue(count, Num);
        }
    }

    [Serializable]
    [NodeMenuLabel("单位势力")]
    public class NPCondUnitRace : NPBaseCondition
    {
        /// <summary>
        /// Supplies the race options for the popup named in the attribute on Value.
        /// </summary>
        public PopupValues<int> GetUnitRaces => BehaviourHelper.GetUnitRaces();

        [Popup("GetUnitRaces", tips: true)]
        [CustomLabel("势力")]
        public int Value = 1;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if(target == null)
            {
                return false;
            }
            // Compares the target's race, cast to int, with Value.
            return CheckValue((int)target.UnitData.Race, Value);
        }
    }

    [Serializable]
    [NodeMenuLabel("判断对象状态")]
    public class NPCondUnitState : NPBaseCondition
    {
        /// <summary>
        /// Key decides both the test and the value field. LifePercent uses FloatValue,
        /// MainSkillCount and UnitQuality use IntValue, and every other key, including the empty
        /// one, uses the bool Value.
        /// </summary>
        [Popup(new string[] { "", "IsEnemy", "Mutiny", "MainSkillCount", "TriggerSkillAdd", "UnitQuality",
            "UnableRelive", "SupplySkill", "CureSkill", "LifePercent", "IsAir", "InDaze", "InFrozen", "InSlow", "InFire", "InPoison", "InBleeding", "MaxSkillTrigger" },
            new string[] { "无", "是否敌人", "嘲讽状态", "主技能释放次数", "是否触发技能增加", "目标品质", "禁止复活", "辅助主技能", "治疗主技能", "血量比例", "空中单位", "眩晕", "冰冻", "减速", "灼烧", "中毒", "流血", "技能达到最大触发" })]
        [CustomLabel("属性")]
        public string Key;

        [Conditional(nameof(IsBool), BoolTest.ShowIfTrue)]
        [CustomLabel("目标值")]
        public bool Value;

        [Conditional(nameof(IsInt), BoolTest.ShowIfTrue)]
        [CustomLabel("目标值")]
        public int IntValue;

        [Conditional(nameof(IsFloat), BoolTest.ShowIfTrue)]
        [CustomLabel("目标值")]
        public float FloatValue;

        /// <summary>
        /// IsBool, IsInt and IsFloat follow from Key and drive both the Conditional editor display
        /// and the branch taken in Execute. Exactly one of them is true for any key.
        /// </summary>
        public bool IsBool
        {
            get => !IsInt && !IsFloat;
        }

        public bool IsInt
        {
            get => Key == "MainSkillCount"  || Key == "UnitQuality";
        }

        public bool IsFloat
        {
            get => Key == "LifePercent";
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if(target == null)
            {
                return false;
            }
            bool result = false;
            if(IsBool)
            {
                bool check = false;
                switch(Key)
                {
                    case "IsEnemy":
                        // False when the tree has no unit of its own; otherwise true when the
                        // target is in a different camp.
                        check =  (RuntimeTree?.SubUnit != null) && RuntimeTree.SubUnit.BattleCamp != target.BattleCamp;
                        break;
                    case "Mutiny":
                        check = battleField.BattleUnit.GetMutinyTime(target.Id) > 0;
                        break;
                    case "UnableRelive":
                        // A living target reads as true here, as does a reviving target or one
                        // barred from revival by its data or a buff. Only a dead unit that is free
                        // to revive gives false.
                        check = !target.IsDie || target.InRelive || (target.UnitData != null && target.UnitData.CantRelive) || (target.BuffComponent?.UnableRelive ?? false);
                        break;
                    case "SupplySkill":
                        // A missing skill component or main skill makes the pattern fail, so check
                        // is false.
                        check = target.SkillComponent?.MainSkill is {IsDamageSkill: false};
                        break;
                    case "CureSkill":
                        check = target.SkillComponent?.MainSkill is {IsCureSkill: true};
                        break;
                    case "IsAir":
                        check = target.UnitData?.Site == UnitSite.Air;
                        break;
                    case "InDaze":
                        check = target.BuffComponent != null && (target.BuffComponent.ExistBuff(BuffType.Dazy) || target.BuffComponent.ExistBuff(BuffType.DazyAll));
                        break;
                    case "InFrozen":
                        check = target.BuffComponent != null && target.BuffComponent.ExistBuff(BuffType.Frozen);
                        break;
                    case "InSlow":
                        check = target.BuffComponent != null && target.BuffComponent.SlowDown;
                        break;
                    case "InFire":
                        check = target.BuffComponent != null && target.BuffComponent.ExistBuff(BuffType.LastFire);
                        break;
                    case "InPoison":
                        check = target.BuffComponent != null && target.BuffComponent.ExistBuff(BuffType.LastPoison);
                        break;
                    case "InBleeding":
                        check = target.BuffComponent != null && target.BuffComponent.ExistBuff(BuffType.Bleeding);
                        break;
                    case "MaxSkillTrigger":
                        // check stays false when BattleData is missing, and also when the tree has
                        // no skill config, because the id then falls back to 0.
                        if (target.BattleData == null)
                            break;
                        var id = RuntimeTree?.SkillConfig?.Id ?? 0;
                        check = id > 0 && target.BattleData.IsSkillMaxLimit(id);
                        break;
                    default:
                        // The empty key, TriggerSkillAdd and any unlisted bool key all read the
                        // TriggerSkillAdd flag.
                        check = target.BattleData.QueryBoolean("TriggerSkillAdd");
                        break;
                }
                result = CheckValue(check, Value);
            }
            else if(IsInt)
            {
                int checkInt = 0;
                switch(Key)
                {
                    case "MainSkillCount":
                        // The count stays 0 unless the skill component reports an active skill.
                        if(target.SkillComponent?.ExistActive ?? false)
                        {
                            checkInt = target.SkillComponent.MainSkill.NormalCount;
                        }
                        break;
                    case "UnitQuality":
                        if(target.UnitData != null)
                        {
                            // Both the target's quality and IntValue are mapped through
                            // GetQualityNo before comparing. The method returns here, so the later
                            // IntValue comparison is skipped.
                            return CheckValue(SingleComponent<CollectionUtil>.Instance.GetQualityNo(target.UnitData.Quality), SingleComponent<CollectionUtil>.Instance.GetQualityNo(IntValue));
                        }
                        else
                        {
                            return false;
                        }
                }
                result = CheckValue(checkInt, IntValue);
            }
            else if(IsFloat)
            {
                Fix64 checkFloat = Fix64.zero;
                if(Key == "LifePercent")
                {
                    checkFloat = target.HpPercent;
                }
                // The value is scaled by 100, so FloatValue is given as a percent. For example, an
                // HpPercent of 0.35 becomes 35 and is compared with FloatValue.
                checkFloat *= Fix64.hundred;
                result = CheckValue(checkFloat, (Fix64)FloatValue);
            }
            return result;
        }
    }

    
    /// <summary>
    /// Special type codes that NPCondUnitType tests with its own rules before treating any other
    /// value as a UnitType.
    /// </summary>
    public class ExtCondUnitType
    {
        public const int Boss = 10001;
        public const int ArmyBass = 10002;
        public const int Orchin = 10003;
        public const int Elite = 10004;
        public const int Mutiny = 10005;
        public const int Physics = 10006;
        public const int Magic = 10007;
        public const int HighMonster = 10008;
    }

    [Serializable]
    [NodeMenuLabel("单位类型")]
    public class NPCondUnitType: NPBaseCondition
    {
        [Popup("GetUnitTypes", tips: true)]
        [CustomLabel("类型")]
        public int Value;

        public PopupValues<int> GetUnitTypes => BehaviourHelper.GetUnitTypes();

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {            
            // An unavailable node or a null target returns false before Operator is applied.
            if (UnAvailable)
            {
                return false;
            }
            if (target == null)
            {
                return false;
            }
            var isMatch = false;
            if (Value == ExtCondUnitType.Boss)
            {
                isMatch = target.UnitData.IsBoss;
            }
            else if (Value == ExtCondUnitType.ArmyBass)
            {
                isMatch = target.UnitData.IsMainArmy;
            }
            else if (Value == ExtCondUnitType.Orchin)
            {
                isMatch = target.RefData.MonsterType == MonsterType.Orchin;
            }
            else if (Value == ExtCondUnitType.Elite)
            {
                isMatch = target.RefData.MonsterType == MonsterType.Elite;
            }
            else if (Value == ExtCondUnitType.Mutiny)
            {
                // Each term excludes the unit: boss, castle or castle target, same real camp as
                // the tree's unit, an active mutiny, or a positive CantMutiny attribute or flag.
                // The negation below means a match only when none of these holds.
                isMatch = target.IsBoss || target.IsCastle || target.IsCastleTarget 
                    || target.RealCamp == RuntimeTree.SubUnit.RealCamp
                    || target.BattleField.BattleUnit.GetMutinyTime(target.Id) > 0
                    || target.UnitData.UnitAttr.Get("CantMutiny") > Fix64.zero
                    || target.RefData.Other.QueryBoolean("CantMutiny");
                isMatch = !isMatch;
            }
            else if (Value == ExtCondUnitType.Physics)
            {
                isMatch = target.UnitData.AtkType == AtkType.Physics;
            }
            else if (Value == ExtCondUnitType.Magic)
            {
                isMatch = target.UnitData.AtkType == AtkType.Magic;
            }
            else if (Value == ExtCondUnitType.HighMonster)
            {
                // Relies on the declared order of MonsterType, so Elite and every value after it
                // count.
                isMatch = target.RefData.MonsterType >= MonsterType.Elite;
            }
            else
            {
                isMatch = target.UnitData.MathUnitType((UnitType)Value);
            }
            // Any Operator other than "Equal" turns the test into "is not this type".
            if(Operator != "Equal")
            {
                isMatch = !isMatch;
            }
            return isMatch;
        }
    }
    
    [Serializable]
    [NodeMenuLabel("判断波数")]
    public class NPCondWave : NPBaseCondition
    {
        [CustomLabel("目标值")]
        public int Value;

        public override bool IsArray => true;

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {            
            // Reads the wave from the release record stored under releaseID; the targets are not
            // used.
            int curWave = battleField.SkillRelease.Get(releaseID).QueryInt("Wave");
            return CheckValue(curWave, Value);
        }
    }
    
}
