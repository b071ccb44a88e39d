/*
 * Implements behaviour-tree action nodes that add configured attribute features to battle units.
 * NPImpactData runs a node through a polled state machine: OnFunc2 either queues the node into a
 * "TraverseTask" list or starts DoImpact. DoImpact resolves targets from the tree's DData and
 * passes each one through DoArray and DoTarget to Execute, plus D_Execute on non-logic
 * battlefields. NPFeature overrides DoArray and Execute to pick the source and receiving units.
 * AddAttr and DoAddAttr then choose a BattleData and key, apply the features, and hook removal to
 * unit death. Target lists in DData are LongArrays that the helper methods dispose when they
 * replace them.
 */
using NPBehave;
using System;
using System.Collections.Generic;
using ETModel;
using Action = NPBehave.Action;

namespace ETHotfix
{
    /// <summary>
    /// 添加属性节点
    /// </summary>
    [Serializable]
    [NodeMenuLabel("添加属性")]
    public class NPFeature : NPImpactData
    {
        /// <summary>
        /// Stored as an int. ExecuteEx casts it to the EffectType enum, and DoAddAttr sets it as a
        /// flag on the receiving unit until removal clears it.
        /// </summary>
        [Popup(nameof(GetEffectType), true)]
        [CustomLabel("属性类型")]
        public int EffectType;
        /// <summary>
        /// Cast to FeatureTarget. It chooses whose BattleData receives the features (unit, own team
        /// or enemy teams) and which key they are grouped under.
        /// </summary>
        [Popup(nameof(GetTarget), true)]
        [CustomLabel("目标")]
        public int Target;
        /// <summary>
        /// When positive, it replaces the skill config's MainID in the skill-based key and forces
        /// the custom-id path, so the fixed key 29 is not used.
        /// </summary>
        [CustomLabel("指定技能")]
        public int AssignSkill;
        /// <summary>
        /// Clears existing groups only when DoAddAttr builds the skill-based key. It is also passed
        /// through to Feature_RefOther.
        /// </summary>
        [CustomLabel("重置数值")]
        public bool IsReset;
        /// <summary>
        /// Swaps source and receiver in Execute, so the tree's own unit receives attributes from
        /// each target. With CacheTargets set, the cached units become the receivers instead.
        /// </summary>
        [CustomLabel("多目标给释放者加属性")]
        public bool IsSelf ;
        /// <summary>
        /// Makes NPFeature read the "CacheTargets" array from DData instead of the "Targets" array.
        /// </summary>
        [CustomLabel("给缓存目标加属性")]
        public bool CacheTargets;
        /// <summary>
        /// Subscribes removal to the receiver's OnDead event, and also forces the custom-id key
        /// path in AddAttr.
        /// </summary>
        [CustomLabel("死亡移除加成")]
        public bool IsDeadBind;
        /// <summary>
        /// Copied into IsSelfTarget by OnInit, so a non-array DoImpact acts only on the tree's own
        /// SubUnit.
        /// </summary>
        [CustomLabel("是否释放者")]
        public bool IsMultiTargetToSelf;
        /// <summary>
        /// 属性列表
        /// </summary>
        [SerializeFieldList(EmptyLabel = "无", CustomLabel = "属性")]
        public FeatureDataList DataList = new FeatureDataList();

        /// <summary>
        /// Value sources for the editor popups declared on EffectType and Target.
        /// </summary>
        public PopupValues<int> GetEffectType => BehaviourHelper.GetEffectType();
        public PopupValues<int> GetTarget => BehaviourHelper.FeatureTargets;

        /// <summary>
        /// Called by OnFunc2 at the start of each activation, before the node is queued or DoImpact
        /// starts.
        /// </summary>
        protected override void OnInit()
        {
            IsSelfTarget = IsMultiTargetToSelf;
        }

        /// <summary>
        /// Without IsSelf, CacheTargets replaces the passed targets entirely. Each cached id goes
        /// through DoTarget and the loop stops at the first failure. An empty or missing cache
        /// still returns success.
        /// </summary>
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (!IsSelf && CacheTargets)
            {
                var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
                if (cacheArray != null && cacheArray.Count > 0)
                {
                    for (int i = 0, len = cacheArray.Length; i < len; i++)
                    {
                        if (!await DoTarget(battleField, releaseID, battleField.GetUnit(cacheArray[i], false)))
                            return false;
                    }
                }
                return true;
            }
            return await base.DoArray(battleField, releaseID, targets);
        }

        /// <summary>
        /// A null target counts as success. With IsSelf and CacheTargets, target is the source for
        /// every cached unit that still exists. Otherwise the tree's unit gives to target, or
        /// receives from it when IsSelf is set.
        /// </summary>
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null)
                return true;

            if (IsSelf && CacheTargets)
            {
                var cacheArray = RuntimeTree.DData.Query<LongArray>("CacheTargets");
                if (cacheArray != null && cacheArray.Count > 0)
                {
                    for (int i = 0, len = cacheArray.Length; i < len; i++)
                    {
                        var unit = battleField.GetUnit(cacheArray[i], false);
                        if (unit != null)
                        {
                            if (!await ExecuteEx(battleField, releaseID, target, unit))
                                return false;
                        }
                    }
                }
                return true;
            }

            var from = RuntimeTree.SubUnit;
            var to = target;
            if (IsSelf)
            {
                from = target;
                to = RuntimeTree.SubUnit;
            }
            return await ExecuteEx(battleField, releaseID, from, to);
        }

        /// <summary>
        /// Unavailable fails; an empty feature list or missing receiver succeeds without changes.
        /// After adding features it compares the receiver's HP before and after, and reports any
        /// change to armor, enemy-total or team-HP displays.
        /// </summary>
        public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit from, SubUnit to)
        {
            if (UnAvailable)
                return false;
            if (DataList == null || DataList.List.Count == 0)
                return true;
            if (to == null)
                return true;

            // The SkillData is read from the release's data store. Its IsDieTrigger flag decides
            // whether a dead source may still grant features.
            var skillData = battleField.SkillRelease.Get(releaseID).Query<SkillData>(nameof(SkillData));
            FeatureTarget featureTarget = (FeatureTarget)Target;

            if (!skillData.IsDieTrigger && from.IsDie)
                return true;

            // Captured before AddAttr because features may change HP. For example, 100 becoming
            // 150 passes 50 to AddEnemyMaxHp for an enemy receiver.
            int oldHp = to.UnitData.Hp;
            EffectType effectType = (EffectType)EffectType;
            AddAttr(effectType, featureTarget, DataList.List, skillData, from, to, Fix64.one);
            {
                // Read after AddAttr, so the branch uses the receiver's state as it is once the
                // features are applied.
                bool isCastle = to.IsCastleTarget;
                bool isArmor = to.IsArmor;
                int newHp = to.UnitData.Hp;
                if (oldHp != newHp)
                {
                    if (isArmor)
                        battleField.MsgManager.Publish("RefreshArmor", to.Id);
                    else
                    {
                        if (to.IsEnemy)
                            battleField.AddEnemyMaxHp(newHp - oldHp);
                        if(isCastle)
                            battleField.RefreshTeamHp(to.TeamData);
                    }
                }
            }
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// Maps FeatureTarget to a BattleData, an optional ability and a key. Self and SelfReset
        /// use the receiver's own unit data. BindTarget uses the same unit data keyed by the source
        /// id, BindTeam uses the receiver's team keyed by the receiver id, and any other value uses
        /// the team with no ability.
        /// </summary>
        private (BattleData, CharacterAbility) GetBattleData(FeatureTarget featureTarget, SubUnit from, SubUnit to, bool isCustomId, out long attribType)
        {
            BattleData battleData = null;
            CharacterAbility ability = null;
            attribType = 0;
            if (featureTarget == FeatureTarget.Self || featureTarget == FeatureTarget.SelfReset)
            {
                battleData = to.UnitData.BattleData;
                ability = to.UnitData.Ability;
            }
            else if (featureTarget == FeatureTarget.BindTarget)
            {
                battleData = to.UnitData.BattleData;
                ability = to.UnitData.Ability;
                attribType = from.Id;
            }
            else if (featureTarget == FeatureTarget.BindTeam)
            {
                battleData = to.TeamData.BattleData;
                attribType = to.Id;
            }
            else
            {
                battleData = to.TeamData.BattleData;
            }

            // SelfReset returns key 0, so DoAddAttr always builds the skill-based key (where
            // IsReset can clear groups).
            if (featureTarget == FeatureTarget.SelfReset)
            {
                return (battleData, ability);
            }

            // A key still at 0 becomes the fixed 29 unless a custom id is needed. For example,
            // Self without Upper, IsDeadBind or AssignSkill gets 29, while Self with AssignSkill 5
            // stays 0 and gets the skill key.
            if (attribType == 0 && !isCustomId)
            {
                attribType = 29;
            }
            return (battleData, ability);
        }

        /// <summary>
        /// Refreshes each feature against the source and receiver, then decides whether a custom
        /// key is needed. Enemy-team targets fan out to every team from GetCampTeamsByUnit; all
        /// other targets resolve one BattleData through GetBattleData.
        /// </summary>
        public void AddAttr(EffectType effectType, FeatureTarget featureTarget, List<FeatureData> featureDatas, SkillData skillData, SubUnit from, SubUnit to, Fix64 percent)
        {
            if (featureDatas == null || featureDatas.Count <= 0)
                return;
            bool isCustomId = false;
            // 重刷数值
            for (int i = 0; i < featureDatas.Count; i++)
            {
                FeatureData featureData = featureDatas[i];
                // RefreshKey runs on every entry before any is applied, and any entry with Upper
                // above zero switches the whole list to the custom-id path.
                featureData.RefreshKey(from, to);
                if (featureData.Upper > 0.0f)
                    isCustomId = true;
            }
            isCustomId = isCustomId || IsDeadBind || AssignSkill > 0;
            if (featureTarget == FeatureTarget.BindEnemyTeam || featureTarget == FeatureTarget.ETeam)
            {
                // The enemy-team key is the receiver's id for BindEnemyTeam, 29 for ETeam without
                // a custom id, and otherwise 0, which makes DoAddAttr build the skill key.
                long teamAttribType = 0;
                if (featureTarget == FeatureTarget.BindEnemyTeam)
                    teamAttribType = to.Id;
                else if (!isCustomId)
                    teamAttribType = 29;
                // Team-level data has no CharacterAbility, so null is passed for every team. Null
                // entries in the list are skipped.
                var teams = to.BattleField.GetCampTeamsByUnit(true, to);
                for (int i = 0; i < teams.Count; i++)
                {
                    var team = teams[i];
                    if (team != null)
                    {
                        var teamBattleData = team.BattleData;
                        DoAddAttr(teamBattleData, null, teamAttribType, effectType, featureTarget, featureDatas, skillData, from, to, percent);
                    }
                }
                return;
            }
            (BattleData battleData, CharacterAbility ability) = GetBattleData(featureTarget, from, to, isCustomId, out var attribType);
            DoAddAttr(battleData, ability, attribType, effectType, featureTarget, featureDatas, skillData, from, to, percent);
        }

        /// <summary>
        /// Applies one feature list to one BattleData. A key of 0 is replaced by a skill-based key.
        /// Feature_RefOther returns the undo action, Feature_Bind links it to the source and
        /// receiver, and death events run it at most once.
        /// </summary>
        private void DoAddAttr(BattleData data, CharacterAbility ability, long attribType, EffectType effectType, FeatureTarget featureTarget, List<FeatureData> featureDatas, SkillData skillData, SubUnit from, SubUnit to, Fix64 percent)
        {
            UnitSkillConfig skillConfig = skillData.Config;
            // The flag is set on the receiving unit even when the data belongs to a team, and
            // Remove clears it on the same unit.
            to.UnitData.SetEffectType(effectType, true);
            bool isDeadBind = IsDeadBind;
            if (attribType == 0)
            {
                // AssignSkill takes precedence over the skill config's MainID when the key is
                // built.
                int skillId = AssignSkill > 0 ? AssignSkill : skillConfig.MainID;
                attribType = AttrType.BuildKey((int)DataKeyType.Skill, skillId);
                if (IsReset)
                {
                    data.Groups.Clear(attribType);
                }
            }
            PrintFeatureLog(from.UnitData, to.UnitData, featureDatas, skillConfig, featureTarget, attribType, data);
            var bindTarget = featureTarget == FeatureTarget.BindTarget;
            // Death binding on the receiver is skipped only for BindTarget where the source is the
            // receiver, because the source's OnDead already covers that unit.
            var addBindTarget = isDeadBind && (!bindTarget || from != to);
            bool toAddFeature = bindTarget || addBindTarget;
            // 作用者绑定目标
            System.Action action = UnitHelper.Instance.Feature_RefOther(data, ability, attribType, from, to, featureDatas, skillConfig, percent, IsReset, toAddFeature);
            UnitHelper.Instance.Feature_Bind(from, to, bindTarget, addBindTarget, action);
            bool isRemove = true;
            // The isRemove guard makes removal idempotent. For example, BindTarget with IsDeadBind
            // and different units subscribes to both deaths, and only the first death undoes the
            // features.
            void Remove()
            {
                if (!isRemove)
                    return;
                isRemove = false;
                to.UnitData.SetEffectType(effectType, false);
                action?.Invoke();
            }
            if (bindTarget)
            {
                from.OnDead += Remove;
            }
            if (addBindTarget)
            {
                to.OnDead += Remove;
            }
        }

        private void PrintFeatureLog(UnitData fromUnitData, UnitData unitData, List<FeatureData> featureDatas, UnitSkillConfig skillConfig, FeatureTarget featureTarget, long attribType, BattleData battleData)
        {
        }
    }

    /// <summary>
    /// 影响数据基类
    /// </summary>
    [Serializable]
    public abstract class NPImpactData : NPBehave.ANPActionData
    {
        /// <summary>
        /// When true and the node is not an array node, DoImpact acts on the tree's own SubUnit
        /// instead of the target list.
        /// </summary>
        protected bool IsSelfTarget;
        /// <summary>
        /// 0 is idle, 1 means DoImpact is running, 2 means it succeeded and 3 means it failed.
        /// OnFunc2 polls this value; SetResult and a stop request reset it to 0.
        /// </summary>
        private int m_FuncState;
        public ETRuntimeTree RuntimeTree => OwnerRuntimeTree as ETRuntimeTree;
        public BaseBattleField BattleField => RuntimeTree.BattleField;
        /// <summary>
        /// Null-safe, unlike the neighbouring properties, which dereference RuntimeTree directly.
        /// </summary>
        public BattleType BattleType => RuntimeTree?.BattleType ?? BattleType.None;
        public long ReleaseId => RuntimeTree.ReleaseId;
        public bool UnAvailable => RuntimeTree.UnAvailable;


        /// <summary>
        /// Nodes returning true always run immediately even when a "TraverseTask" list exists in
        /// DData.
        /// </summary>
        protected virtual bool IsTraverseNode => false;//遍历任务节点退出
        protected virtual bool IsChangePos => false;
        protected virtual bool IsChangeTargets => false;

        public override Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            Func2 = OnFunc2;
            return Func2;
        }

        /// <summary>
        /// Polled by the behaviour tree. A stop request always succeeds after OnStop; an
        /// unavailable tree fails and requests a stop. The first poll starts work, and later polls
        /// report Progress until DoImpact records state 2 or 3.
        /// </summary>
        private Action.Result OnFunc2(bool isStop)
        {
            if (isStop)
            {
                OnStop();
                SetFuncState(0);
                return Action.Result.Success;
            }
            if (UnAvailable)
            {
                return SetResult(Action.Result.Failed);
            }
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            if (m_FuncState == 0)
            {
                OnInit();
                // If a traverse list is present, the node is queued for DoMultiTask and reports
                // success at once without acting on any target.
                var taskList = IsTraverseNode ? null : runtimeTree.DData.Query<List<NPImpactData>>("TraverseTask");
                if (taskList != null)
                {
                    taskList.Add(Copy());
                    return SetResult(Action.Result.Success);
                }
                SetFuncState(1);
                // If DoImpact finishes without suspending, the state checks below already see 2 or
                // 3 and report the result in the same poll.
                DoImpact().Coroutine();
            }
            if (m_FuncState == 2)
            {
                return SetResult(Action.Result.Success);
            }
            if (m_FuncState == 3)
            {
                return SetResult(Action.Result.Failed);
            }
            return Action.Result.Progress;
        }

        /// <summary>
        /// The default returns this same instance, so the queued entry shares state with the node
        /// unless a subclass overrides it.
        /// </summary>
        protected virtual NPImpactData Copy()
        {
            return this;
        }

        protected virtual void OnInit()
        {

        }

        protected virtual void OnStop()
        {

        }

        /// <summary>
        /// Runs the impact and records its outcome in m_FuncState for OnFunc2 to pick up on a later
        /// poll.
        /// </summary>
        protected async ETVoid DoImpact()
        {
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            var battleField = runtimeTree.BattleField;
            bool isSuccess;
            if (UnAvailable)
            {
                isSuccess = false;
            }
            else
            {
                var releaseID = ReleaseId;
                if (!IsArray && IsSelfTarget)
                {
                    isSuccess = await DoTarget(battleField, releaseID, runtimeTree.SubUnit);
                }
                else
                {
                    var targets = runtimeTree.DData.Query<LongArray>("Targets");
                    isSuccess = await DoArray(battleField, releaseID, targets);
                }
                // If the release id changed while awaiting, the outcome is dropped and the state
                // is left untouched.
                if (releaseID != ReleaseId)//这里可能还会被外部DoResult改变，所以需要返回
                    return;
            }
            // The outcome is written only while the state is still 1, so a stop that reset the
            // state to 0 in the meantime is not overwritten.
            if (m_FuncState == 1)
            {
                SetFuncState(isSuccess ? 2 : 3);
            }
        }

        /// <summary>
        /// Holds a reference on the release for the whole display task. The reference is released
        /// afterwards unless the tree became unavailable.
        /// </summary>
        protected async ETTask DoSub(BaseBattleField battleField, ETTask<bool> task, long releaseID)
        {
            battleField.SkillRelease.RefRetain(releaseID);//用于强制中断循环作用目标，实际上不用于作用目标
            await task;
            if (UnAvailable)
            {
                return;
            }
            battleField.SkillRelease?.RefRelease(releaseID);
        }

        /// <summary>
        /// Progress passes through unchanged. Success or Failed resets the state when the tree is
        /// not disposed, and Failed also calls OnStop and, by default, asks the tree to stop.
        /// </summary>
        protected virtual Action.Result SetResult(Action.Result result, bool isStop = true)
        {
            if (result is Action.Result.Success or Action.Result.Failed)
            {
                var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
                if (!runtimeTree.IsDisposed)
                {
                    SetFuncState(0);
                    if (result == Action.Result.Failed)
                    {
                        OnStop();
                        if (isStop)
                        {
                            runtimeTree.RequestStop();
                        }
                    }
                }
            }
            return result;
        }

        void SetFuncState(int state)
        {
            m_FuncState = state;
        }

        /// <summary>
        /// 是否作用目标为多个
        /// </summary>
        public virtual bool IsArray => false;

        /// <summary>
        /// When this is not an array node and DData flags "ImpactTarget", only the single id in
        /// "Target" is used. Otherwise each target id is processed in order until the first
        /// failure. Null or empty targets succeed.
        /// </summary>
        public virtual async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            if(!IsArray && runtimeTree.DData.QueryBoolean("ImpactTarget"))
            {
                var target = runtimeTree.DData.QueryLong("Target");
                return await DoTarget(battleField, releaseID, battleField.GetUnit(target, false));
            }
            if(targets == null || targets.Length <= 0)
            {
                return true;
            }
            for (int i = 0, len = targets.Length; i < len; i++)
            {
                //使用释放后的Targets。
                if (targets.Array == null)//Array为null表示这个数据已经被释放了。
                {
                    // A LongArray whose Array is null has been disposed mid-loop. The loop logs
                    // the skill id and returns success instead of reading it.
                    Log.Error($"[{RuntimeTree?.SkillConfig?.Id}]尝试使用释放的数组 ");
                    return true;
                }
                if (!await DoTarget(battleField, releaseID, battleField.GetUnit(targets[i], false)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// On a non-logic battlefield the display-side D_Execute is started without being awaited,
        /// wrapped in DoSub. The returned result comes only from Execute.
        /// </summary>
        public async ETTask<bool> DoTarget(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (!battleField.IsLogic)
            {
                // This passes the current ReleaseId property, not the releaseID argument, to
                // DoSub.
                DoSub(battleField, D_Execute(battleField, releaseID, target), ReleaseId).Coroutine();//不处理UnitTick的
            }
            return await Execute(battleField, releaseID, target);
        }

        /// <summary>
        /// Calls Execute directly for each id, without the display pass or the "ImpactTarget"
        /// redirect that DoArray applies. It stops at the first failure.
        /// </summary>
        public async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
                return true;
            for (int i = 0, len = targets.Length; i < len; i++)
            {
                if (!await Execute(battleField, releaseID, battleField.GetUnit(targets[i], false)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Logic step for one unit. The base version always succeeds, and a false result stops the
        /// surrounding target loop.
        /// </summary>
        public virtual async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }

        public virtual async ETTask<bool> D_ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
                return true;
            for (int i = 0, len = targets.Length; i < len; i++)
            {
                if (!await D_Execute(battleField, releaseID, battleField.GetUnit(targets[i], false)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Display-side counterpart of Execute, started by DoTarget only on non-logic battlefields.
        /// </summary>
        public virtual async ETTask<bool> D_Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// 获取所有可能需要的特效模型, 用于资源预加载
        /// </summary>
        public virtual List<string> GetAllModels()
        {
            // Null here means no models need preloading for this node.
            return null;
        }

        /// <summary>
        /// 获取所有可能需要的弹道特效模型, 用于资源预加载
        /// </summary>
        public virtual List<string> GetAllBullets()
        {
            return null;
        }

        /// <summary>
        /// 获取所有可能需要的整形, 用于资源预加载
        /// </summary>
        public virtual List<int> GetUnits()
        {
            return null;
        }

        /// <summary>
        /// 获取所有可能需要的时装, 用于资源预加载
        /// </summary>
        public virtual List<string> GetSkins()
        {
            return null;
        }

        /// <summary>
        /// 获取所有可能需要的皮肤信息, 用于资源加载模型
        /// </summary>
        public virtual Dictionary<int, Dictionary<string, string>> GetSkinUnits()
        {
            return null;
        }

        /// <summary>
        /// Routes the array to the cached target list or the live target list. Either way the
        /// callee takes ownership of the array.
        /// </summary>
        protected void SetTargets(bool isCache, LongArray array, bool isAdd = false, bool canRepeat = false)
        {
            if(isCache)
            {
                SetCacheSkillTargets(array, isAdd, canRepeat);
                return;
            }
            SetSkillTargets(array, isAdd, canRepeat);
        }

        /// <summary>
        /// Replaces or extends the live "Targets" array. It mirrors a copy into the release's
        /// "SkillTargets", flags "IsUpdateTargets" and clears "ImpactTarget".
        /// </summary>
        protected void SetSkillTargets(LongArray array, bool isAdd = false, bool canRepeat=false)
        {
            if(UnAvailable)
            {
                // On an unavailable tree the incoming array is disposed, because ownership passed
                // to this method.
                array?.Dispose();
                return;
            }
            var runtimeTree = RuntimeTree;
            if (isAdd && array == null)
            {
                array = LongArray.Create(1);
            }
            // When adding, the current single "Target" id is placed first in the incoming array if
            // it is positive and not already present, or always if canRepeat is set.
            if (isAdd && runtimeTree.DData.QueryBoolean("ImpactTarget"))
            {
                var target = runtimeTree.DData.QueryLong("Target");
                if (target > 0 && (canRepeat || !array.Contains(target)))
                    array.Insert(0, target);
            }
            var dData = runtimeTree.DData;
            var temp = dData.Query<LongArray>("Targets");
            // When adding, incoming ids are appended to the existing array and the swap then
            // disposes the incoming one. For example, existing [5,7] plus incoming [7,9] gives
            // [5,7,9]. Without isAdd the old array is disposed and replaced.
            if (temp != null)
            {
                if (isAdd)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] > 0 && (canRepeat || !temp.Contains(array[i])))
                            temp.Add(array[i]);
                    }
                    (temp, array) = (array, temp);
                }
                temp.Dispose();
            }
            // Without isAdd a null array clears "Targets", and the copy below stores null as well.
            dData.Set("Targets", array);
            var releaseData = BattleField.SkillRelease.Get(ReleaseId);
            var skillTargets = releaseData.Query<LongArray>("SkillTargets");
            if (skillTargets != null)
            {
                skillTargets.Dispose();
            }
            // A separate copy is stored so that disposing "Targets" later does not affect the
            // release's list.
            releaseData.Set("SkillTargets", array?.Copy());
            releaseData.SetBoolean("IsUpdateTargets", true);
            dData.SetBoolean("ImpactTarget", false);
        }

        /// <summary>
        /// Same merge, replace and dispose rules as SetSkillTargets, applied to "CacheTargets",
        /// with no "ImpactTarget" handling and no release data update.
        /// </summary>
        protected void SetCacheSkillTargets(LongArray array, bool isAdd = false, bool canRepeat = false)
        {
            if (UnAvailable)
            {
                array?.Dispose();
                return;
            }
            var runtimeTree = RuntimeTree;
            if (isAdd && array == null)
            {
                array = LongArray.Create(1);
            }
            var dData = runtimeTree.DData;
            var temp = dData.Query<LongArray>("CacheTargets");
            if (temp != null)
            {
                if (isAdd)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (array[i] > 0 && (canRepeat || !temp.Contains(array[i])))
                            temp.Add(array[i]);
                    }
                    (temp, array) = (array, temp);
                }
                temp.Dispose();
            }
            dData.Set("CacheTargets", array);
        }

        /// <summary>
        /// 记录或取消记录单位逻辑
        /// </summary>
        protected void RecordUnit(SubUnit target, bool isRecord, bool isMain = false)
        {
            if (target == null || UnAvailable)
                return;
            // isMain selects which release data store GetReleaseData returns, and nothing is
            // recorded if it returns none.
            DData dData = RuntimeTree.GetReleaseData(isMain);
            if (dData == null)
                return;
            // The id set is created lazily on the first record. Removing an id from a missing set
            // does nothing.
            HashSet<long> set = dData.Query<HashSet<long>>("RecordUnits");
            if (isRecord)
            {
                if (set == null)
                {
                    set = new HashSet<long>();
                    dData.Set("RecordUnits", set);
                }
                set.Add(target.Id);
            }
            else
            {
                set?.Remove(target.Id);
            }
        }

        /// <summary>
        /// 移除技能的任务: isSingle表示是否作用单个目标
        /// </summary>
        protected async ETTask DoMultiTask(long targetId, bool isSingle, LongArray targets = null, System.Action endAction = null)
        {
            // Runs the queued nodes in order against one target id or a target array, restoring
            // the saved position before each one. It then disposes targets, decrements
            // "TraverseTaskCount" and invokes endAction.
            var runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
            if (targets != null)
            {
                var currentTargets = runtimeTree.DData.Query<LongArray>("Targets");
                // The caller disposes this array, so DData must stop referencing it to avoid a
                // second release.
                if (currentTargets != null && currentTargets == targets)
                {
                    runtimeTree.DData.Set("Targets", null);//设置为null的话Targets就不会释放了，因为外部释放了
                }
            }
            var taskList = runtimeTree.DData.Query<List<NPImpactData>>("TraverseTask");
            if (taskList != null)
            {
                // The list is removed before running, so nodes executed here cannot queue
                // themselves into it again.
                runtimeTree.DData.Remove("TraverseTask");
                long releaseID = runtimeTree.ReleaseId;
                var battleField = runtimeTree.BattleField;
                // The extra reference keeps the release, and with it the targets, alive during the
                // loop. Each exit path releases it.
                runtimeTree.BattleField.SkillRelease.RefRetain(releaseID, 1);//防止这里作用目标完后，releaseID被释放了。导致了targets被释放
                var lastPos = runtimeTree.DData.QueryFix3("Position");
                for (int i = 0; i < taskList.Count; i++)
                {
                    runtimeTree.SetPosition(lastPos);//使用指定位置(冲锋)
                    bool isSuccess;
                    // The choice between self and target uses this node's own IsArray and
                    // IsSelfTarget, not the queued node's.
                    if (!IsArray && IsSelfTarget)
                    {
                        isSuccess = await taskList[i].DoTarget(battleField, releaseID, runtimeTree.SubUnit);
                    }
                    else
                    {
                        if (targets != null)
                        {
                            // With an explicit array "ImpactTarget" is cleared, so base DoArray
                            // iterates the array instead of redirecting to the single "Target" id.
                            runtimeTree.DData.SetBoolean("ImpactTarget", false);
                        }
                        else
                        {
                            runtimeTree.DData.SetLong("Target", targetId);//这是被作用的唯一目标
                            runtimeTree.DData.SetBoolean("ImpactTarget", true);
                        }
                        isSuccess = await taskList[i].DoArray(battleField, releaseID, targets);
                    }
                    // An early exit disposes targets and releases the reference, but skips the
                    // "TraverseTaskCount" decrement and endAction.
                    if (!isSuccess || UnAvailable || releaseID != runtimeTree.ReleaseId)
                    {
                        targets?.Dispose();
                        battleField.SkillRelease.RefRelease(releaseID);
                        return;
                    }
                    if (taskList[i].IsChangePos)//可能会发生变化，影响后续目标
                    {
                        lastPos = runtimeTree.DData.QueryFix3("Position");
                    }
                    if (taskList[i].IsChangeTargets)//可能会发生变化，影响后续目标
                    {
                        // The previous array is disposed, and the node's new "Targets" array is
                        // taken over with DData cleared so it is owned and disposed here only.
                        targets?.Dispose();
                        targets = runtimeTree.DData.Query<LongArray>("Targets");
                        runtimeTree.DData.Set("Targets", null);
                    }
                }
                // Restores "ImpactTarget" to reflect whether the task acted on a single target.
                runtimeTree.DData.SetBoolean("ImpactTarget", isSingle);
                runtimeTree.BattleField.SkillRelease.RefRelease(runtimeTree.ReleaseId);
            }
            targets?.Dispose();
            runtimeTree.DData.AddInt("TraverseTaskCount", -1);
            endAction?.Invoke();
        }
    }
}
