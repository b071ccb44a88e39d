/*
 * Chooses skill targets for a behaviour-tree action and tests whether one unit still qualifies as
 * a target. Selection parameters come from the inspector fields or, when IsConfig is set, from the
 * tree's skill config. OnFunc2 gathers candidates by camp and site and narrows them through
 * SkillHelper filters for floor, column, guard, requirement, sorting and count. It can then drop
 * earlier targets before passing the result to SetTargets. IsUnitDisable repeats comparable checks
 * for a single unit, and CacheTargets switches both where targets are stored and IsChangeTargets.
 */
using System;
using System.Collections.Generic;
using ETModel;
using NPBehave;
using Action = NPBehave.Action;

namespace ETHotfix
{
    [System.Serializable]
    [NodeMenuLabel("获取技能目标")]
    public class NPGetSkillTarget : NPImpactData
    {
        /// <summary>
        /// When true, OnFunc2 replaces site, camp, scope, AI, sort, requirement, count, area,
        /// armor, dead-unit and single settings with values from SkillConfig. IsUnitDisable then
        /// takes a separate path, and GetCustomConfig hides the custom fields in the editor.
        /// </summary>
        [CustomLabel("是否读取配置")] public bool IsConfig;
        /// <summary>
        /// A non-empty list takes precedence over the blackboard list "AssignFloors", and an empty
        /// list falls back to it; with IsCastleSort the list is not resolved this way and is only
        /// passed on as given.
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "限定层数")]
        public IntList AssignFloors = new IntList();
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "限定列数")]
        public IntList AssignColumns = new IntList();
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup("GetSkillSites")]
        [CustomLabel("目标类型")]
        public int SkillSite;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [CustomLabel("是否敌方")]
        public bool IsEnemy;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup("GetSkillScope")]
        [CustomLabel("范围类型")]
        public int SkillScope;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup("GetSkillAIs")]
        [CustomLabel("选择方式")]
        [ChangeTrigger("OnTypeSelected")]
        public int SkillAI;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup("GetSkillSorts")]
        [CustomLabel("二段排序")]
        public int SkillSort;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)]
        [Popup("GetSkillRequire")]
        [CustomLabel("目标需求")]
        public int SkillRequire;
        /// <summary>
        /// SkillRequireValue and SkillRequireValue2 hold one setting; GetIsIntRequire decides which
        /// of the two is shown and which is read.
        /// </summary>
        [Conditional("GetIsIntRequire", BoolTest.ShowIfFalse)] [CustomLabel("目标需求值")]
        public float SkillRequireValue;
        [Conditional("GetIsIntRequire", BoolTest.ShowIfTrue)] [CustomLabel("目标需求值")]
        public int SkillRequireValue2;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)] [CustomLabel("目标数量")]
        public int SkillCount;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)] [CustomLabel("范围")]
        public float SkillArea;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)] [CustomLabel("无视装甲规则")]
        public bool IgnoreArmor;
        [Conditional("GetCustomConfig", BoolTest.ShowIfTrue)] [CustomLabel("是否单体")]
        public bool IsSingle;
        [CustomLabel("必须存在目标")]
        public bool NeedTarget;
        [CustomLabel("是否可以选择死亡单位")]
        public bool IsSelectDie;
        [CustomLabel("是否需要重刷位置")]
        public bool IsRefPos;
        [CustomLabel("排除之前的目标")]
        public bool ExcludeBefore;
        [CustomLabel("是否选择该对象父亲的目标")]
        public bool IsMaster;
        [CustomLabel("堡垒不视为整体")]
        public bool NoCheckCastle;
        [CustomLabel("动态堡垒目标")]
        public bool IsCastleSort;
        [CustomLabel("是否叠加目标")]
        public bool IsAddArray;
        [CustomLabel("缓存目标")]
        public bool CacheTargets;

        /// <summary>
        /// Inverse of IsConfig, used by the Conditional attributes to show the custom fields only
        /// when the config is not read.
        /// </summary>
        public bool GetCustomConfig => !IsConfig;

        public PopupValues<int> GetSkillSites => BehaviourHelper.GetSkillSites();
        public PopupValues<int> GetSkillScope => BehaviourHelper.GetSkillScope();
        public PopupValues<int> GetSkillAIs => BehaviourHelper.GetSkillAIs();
        public PopupValues<int> GetSkillSorts => BehaviourHelper.GetSkillSorts();
        public PopupValues<int> GetSkillRequire => BehaviourHelper.GetSkillRequire();

        /// <summary>
        /// True only in custom mode and only for the SkillID, CustomID and TeamUnitCountBelow_Abs
        /// requirements; in every other case the float value is used.
        /// </summary>
        public bool GetIsIntRequire =>
            GetCustomConfig &&
            (SkillRequire == (int) ETHotfix.SkillRequire.SkillID ||
             SkillRequire == (int) ETHotfix.SkillRequire.CustomID ||
             SkillRequire == (int) ETHotfix.SkillRequire.TeamUnitCountBelow_Abs);

        /// <summary>
        /// Caching turns off target change, so cached targets stay in place.
        /// </summary>
        protected override bool IsChangeTargets => !CacheTargets;
        
        void OnTypeSelected(int from, int to)
        {

        }

        public override Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }

        public Action.Result OnFunc2(bool isStop)
        {
            // A stop request fails the node at once, before any state is read.
            if (isStop) return SetResult(Action.Result.Failed);
            ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            var subUnit = runtimeTree.SubUnit;
            var skillConfig = runtimeTree.SkillConfig;
            var battleField = runtimeTree.BattleField;
            if (subUnit == null || subUnit.UnitData == null) return SetResult(Action.Result.Failed);
            var releaseId = ReleaseId;
            if (UnAvailable) return SetResult(Action.Result.Failed);
            // The blackboard "Position" is the reference point for CheckTarget unless IsRefPos
            // later replaces it with the unit's current position.
            var position = runtimeTree.DData.QueryFix3("Position");

            var skillData = battleField.SkillRelease.Get(releaseId).Query<SkillData>("SkillData");

            var skillSite = (SkillSite) SkillSite;
            var isEnemy = IsEnemy;
            var scope = (SkillScope) SkillScope;
            var skillAI = (UnitAI) SkillAI;
            var skillSort = (SkillSort) SkillSort;
            var skillRequire = (SkillRequire) SkillRequire;
            // The int or float field is chosen by GetIsIntRequire and then converted to Fix64.
            var skillRequireValue = (Fix64) (GetIsIntRequire ? SkillRequireValue2 : SkillRequireValue);
            // Friendly selection always ignores armor, whatever IgnoreArmor says.
            var ignoreArmor = IgnoreArmor || !IsEnemy;
            var isSelectDie = IsSelectDie;
            var skillCount = SkillCount;
            var isSingle = IsSingle;
            var skillArea = (Fix64) SkillArea;
            var checkCastle = !NoCheckCastle;
            
            if (IsConfig)
            {
                if (skillConfig == null) return SetResult(Action.Result.Failed);
                skillSite = skillConfig.SkillSite;
                isEnemy = skillConfig.IsEnemy;
                scope = skillConfig.SkillScope;
                // IsRandom overrides the configured UnitAI.
                skillAI = skillConfig.IsRandom ? UnitAI.Random : skillConfig.UnitAI;
                skillSort = (SkillSort) skillConfig.Other.QueryInt("SkillSort");
                skillRequire = skillConfig.SkillRequire;
                // The config's OtherValue is used only when the requirement takes a value;
                // otherwise the value is zero.
                skillRequireValue = SkillHelper.ExistRequireValue(skillRequire) ? skillConfig.OtherValue : Fix64.zero;
                skillCount = skillConfig.SkillCount;
                skillArea = skillConfig.Area;
                // Non-damage skills ignore armor, and so do damage skills flagged "NoFilterGuard".
                ignoreArmor = !skillConfig.IsDamageSkill || skillConfig.Other.QueryBoolean("NoFilterGuard");
                isSelectDie = skillConfig.Other.QueryBoolean("SelectDieTarget");
                // Only Shoot and Link skills count as single-target here; later, a small scope can
                // also force single.
                isSingle = skillConfig.SkillType == SkillType.Shoot || skillConfig.SkillType == SkillType.Link;
            }

            // The skill data gets the final say on the area, whichever source supplied it.
            skillArea = skillData.GetArea(skillArea);

            // Self targeting skips every filter and yields a one-element array holding the
            // caster's id.
            if (skillSite == ETHotfix.SkillSite.Self)
            {
                var selfUnits = LongArray.Create(1);
                selfUnits.Add(subUnit.Id);
                SetTargets(selfUnits);
                return SetResult(Action.Result.Success);
            }
            else if (IsMaster)
            {
                // If the master is not found, the array stays empty but the node still reports
                // Success.
                var masterUnits = LongArray.Create(1);
                var master = BattleField.FightComponent.GetEnemyUnit(subUnit.MasterID);
                if (master != null)
                    masterUnits.Add(master.Id);
                SetTargets(masterUnits);
                return SetResult(Action.Result.Success);
            }


            // Any scope whose value is not greater than Circle forces single-target mode.
            isSingle = isSingle || scope <= ETHotfix.SkillScope.Circle;
            var camp = isEnemy ? subUnit.EnemyCamp : subUnit.BattleCamp;
            // "TempSkillBindId" is set only for the duration of GetUnitBySkillSite and reset to 0
            // right after, so the bind id does not stay on the unit.
            var isNeedSkillId = skillSite == ETHotfix.SkillSite.SkillBindUnit && skillConfig != null;
            if (isNeedSkillId)
                subUnit.BattleData.SetOther("TempSkillBindId", skillConfig.MainID);
            var inits = runtimeTree.BattleField.BattleUnit.GetUnitBySkillSite(camp, skillSite, subUnit, isSelectDie);
            if (isNeedSkillId)
                subUnit.BattleData.SetOther("TempSkillBindId", 0);
            // A positive single floor from the blackboard narrows the candidates; zero or a
            // negative value means no floor limit.
            int assignFloor = runtimeTree.DData.QueryInt("AssignFloor");
            if (assignFloor > 0) //限定层数
            {
                SingleComponent<SkillHelper>.Instance.CheckTargetAssignFloor(inits, subUnit, assignFloor);
            }
            List<int> assignFloors = null;
            // With IsCastleSort the resolved floor list stays null and the raw inspector list is
            // passed to the guard check instead.
            if (!IsCastleSort)
            {
                assignFloors = AssignFloors?.List;
                if (assignFloors == null || assignFloors.Count == 0)
                {
                    assignFloors = runtimeTree.DData.QueryIntList("AssignFloors");
                }
            }
           
            int assignColumn = runtimeTree.DData.QueryInt("AssignColumn");
            if (assignColumn > 0) //限定位置
            {
                SingleComponent<SkillHelper>.Instance.CheckTargetAssignColumn(inits, subUnit, assignColumn);
            }

            List<int> assignColumns = null;
            if (!IsCastleSort)
            {
                assignColumns = AssignColumns?.List;
                if (assignColumns == null || assignColumns.Count == 0)
                {
                    assignColumns = runtimeTree.DData.QueryIntList("AssignColumns");
                }
            }
            
            // The guard check receives both the raw inspector lists and the lists resolved against
            // the blackboard, together with the single floor and column values.
            SingleComponent<SkillHelper>.Instance.CheckTargetsGuard(inits, subUnit, scope, skillSite, isEnemy,
                isSelectDie, ignoreArmor, 
                IsCastleSort, AssignFloors?.List, AssignColumns?.List,
                assignFloor,assignFloors, assignColumn,assignColumns);

            bool isUse = false;
            // For ContainBuffFirst, the buff id is the config value's integer part in config mode
            // and SkillRequireValue2 otherwise; a true result from CheckTargetsBuff skips SortAI.
            if (skillRequire == ETHotfix.SkillRequire.ContainBuffFirst)
                isUse = SingleComponent<SkillHelper>.Instance.CheckTargetsBuff(inits, subUnit, IsConfig ? skillRequireValue.int_value : SkillRequireValue2);
            else
                SingleComponent<SkillHelper>.Instance.CheckTargetRequire(inits, subUnit, skillRequire, skillRequireValue,
                    skillAI);
            if (!isUse)
                SingleComponent<SkillHelper>.Instance.SortAI(inits, skillAI, skillSort, subUnit, position);
            // This runs after sorting, so count limits are applied to the ordered candidates.
            SingleComponent<SkillHelper>.Instance.AfterCheckTargetRequire(inits, subUnit, skillCount, skillRequire);

            // Earlier targets are read from the single "Target" when "ImpactTarget" is set, and
            // from the "Targets" array otherwise.
            if (ExcludeBefore)
            {
                if (runtimeTree.DData.QueryBoolean("ImpactTarget"))
                {
                    var target = runtimeTree.DData.QueryLong("Target");
                    inits.Remove(target);
                }
                else
                {
                    var targets = runtimeTree.DData.Query<LongArray>("Targets");
                    if (targets != null)
                        for (int i = 0; i < targets.Count; i++)
                        {
                            inits.Remove(targets[i]);
                        }
                }
            }

            // A count of zero or less means every remaining candidate; for example, skillCount 0
            // with 5 candidates gives 5, while skillCount 3 gives 3.
            int count = skillCount > 0 ? skillCount : inits.Length;
            // Single mode raises any scope below Single up to Single.
            if (isSingle && scope < ETHotfix.SkillScope.Single)
                scope = ETHotfix.SkillScope.Single;
            

            if (IsRefPos)
                position = subUnit.Position;

            var units = SingleComponent<SkillHelper>.Instance.CheckTarget(inits, subUnit, position, scope, skillArea,
                skillSite, isEnemy, isSingle, count, isSelectDie,checkCastle);
            // An empty result is disposed and replaced by null, so SetTargets receives null rather
            // than an empty array, and the node still succeeds.
            if (units == null || units.Count == 0)
            {
                units?.Dispose();
                units = null;
            }

            SetTargets(units);
            return SetResult(Action.Result.Success);
        }

        /// <summary>
        /// IsAddArray is passed through unchanged to whichever storage path CacheTargets selects.
        /// </summary>
        private void SetTargets(LongArray units)
        {
            if (CacheTargets)
                SetCacheSkillTargets(units, IsAddArray);
            else
                SetSkillTargets(units, IsAddArray);
        }

        /// <summary>
        /// Returns true when the target should be dropped; a null target, a null tree or a disposed
        /// tree counts as disabled.
        /// </summary>
        public bool IsUnitDisable(ETRuntimeTree runtimeTree, SubUnit target)
        {
            if (target == null || runtimeTree == null || runtimeTree.IsDisposed) return true;
            if (IsConfig)
            {
                // In config mode an unavailable release disables every target; otherwise
                // IsEnemyDisable decides from the release's SkillData, and none of the field-based
                // checks below run.
                if (runtimeTree.BattleField.UnAvailableSkill(runtimeTree.ReleaseId))
                    return true;
                var skillData = runtimeTree.BattleField.SkillRelease.Get(runtimeTree.ReleaseId).Query<SkillData>("SkillData");
                return SingleComponent<SkillHelper>.Instance.IsEnemyDisable(skillData, target, runtimeTree.ReleaseId,false);
            }


            // Dead units are rejected unless IsSelectDie is set, and battle-castle units are
            // always rejected.
            if (!IsSelectDie && target.IsDie) return true;
            if(target.UnitData.IsBattleCastle) return true;
            if (IsEnemy)
            {
                if (target.UnitData.BattleCamp != runtimeTree.SubUnit.EnemyCamp) return true;
                // A guard target is rejected for enemy selection unless armor is ignored or its
                // team has no battle bottom.
                if (target.IsGuard && !IgnoreArmor && target.TeamData.ExistBattleBottom()) return true;
            }
            else
            {
                if (target.UnitData.BattleCamp != runtimeTree.SubUnit.BattleCamp) return true;
            }

            // Mirrors OnFunc2's floor limit; for example, AssignFloor 2 and a target on RealFloor
            // 3 gives true.
            int assignFloor = runtimeTree.DData.QueryInt("AssignFloor");
            if (assignFloor > 0 && target.BattleUnitData.RealFloor != assignFloor) //限定层数
            {
                return true;
            }

            if (!IsCastleSort)
            {
                List<int> assignFloors = AssignFloors?.List;
                if (assignFloors == null || assignFloors.Count == 0)
                {
                    assignFloors = runtimeTree.DData.QueryIntList("AssignFloors");
                }

                if (assignFloors != null && assignFloors.Count > 0 &&
                    !assignFloors.Contains(target.BattleUnitData.RealFloor))
                {
                    //限定层数
                    return true;
                }
            }
            

            int assignColumn = runtimeTree.DData.QueryInt("AssignColumn");
            if (assignColumn > 0 && target.BattleUnitData.Column != assignColumn) //限定位置
            {
                return true;
            }

            // Column lists resolve the same way as floor lists: the inspector list first, then the
            // blackboard "AssignColumns".
            if (!IsCastleSort)
            {
                List<int> assignColumns = AssignColumns?.List;
                if (assignColumns == null || assignColumns.Count == 0)
                {
                    assignColumns = runtimeTree.DData.QueryIntList("AssignColumns");
                }

                if (assignColumns != null && assignColumns.Count > 0 &&
                    !assignColumns.Contains(target.BattleUnitData.Column))
                {
                    //限定位置
                    return true;
                }
            }
            
            var skillSite = (SkillSite) SkillSite;
            // The bind id is set only around IsSatisfySite, as in OnFunc2.
            var isNeedSkillId = skillSite == ETHotfix.SkillSite.SkillBindUnit && runtimeTree.SkillConfig != null;
            if (isNeedSkillId)
                runtimeTree.SubUnit.BattleData.SetOther("TempSkillBindId", runtimeTree.SkillConfig.MainID);
            var isOk = SingleComponent<SkillHelper>.Instance.IsSatisfySite(runtimeTree.SubUnit, skillSite,
                target);
            if (isNeedSkillId)
                runtimeTree.SubUnit.BattleData.SetOther("TempSkillBindId", 0);
            if (!isOk) return true;

            // The requirement value is taken from the fields only, since config mode has already
            // returned.
            var skillRequireValue = (Fix64) (GetIsIntRequire ? SkillRequireValue2 : SkillRequireValue);
            if (!SingleComponent<SkillHelper>.Instance.IsSatisfyRequire(target, runtimeTree.SubUnit,
                (SkillRequire) SkillRequire,
                skillRequireValue)) return true;

            // The castle order check applies only to guard targets, using the raw inspector lists.
            if (IsCastleSort && target.IsGuard)
            {
                var result =
                    SingleComponent<SkillHelper>.Instance.IsCastleSort(target, runtimeTree.SubUnit, 
                        AssignFloors?.List, AssignColumns?.List);
                if (!result) return true;
            }

            return false;
        }

        /// <summary>
        /// In config mode a missing tree or config yields 0; otherwise the SkillCount field is
        /// returned.
        /// </summary>
        public int GetSkillCount(ETRuntimeTree runtimeTree)
        {
            if (IsConfig)
                return runtimeTree?.SkillConfig?.SkillCount ?? 0;
            return SkillCount;
        }

    }
}
