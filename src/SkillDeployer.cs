/*
 * Builds and runs one skill's release on the battlefield, as a component whose parent is that
 * skill's SkillData. Init turns the skill config into a trigger, a selector and pooled impact
 * effects, or keeps a behaviour tree id instead, and the trigger checks decide whether the skill
 * may fire. ReleaseSkill and ReleaseSkillEx split a release into waves and combo hits and create a
 * release record for each hit in BattleField.SkillRelease. DeploySkill then runs SkillInit,
 * OnStart, OnInvoke and OnAfter in that order. Records, target arrays and counters are shared
 * through reference counts that each path retains and releases. Awake and Init must run before any
 * check or deploy.
 */
using ETModel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ETHotfix
{
	/// <summary>
	/// 战斗辅助类
	/// </summary>
	[HideInHierarchy]
	public class SkillDeployer: BattleComponent
	{
		/// <summary>
		/// 技能数据
		/// </summary>
		public SkillData SkillData;

		/// <summary>
		/// 目标对象
		/// </summary>
		protected SubUnit m_Target;

		/// <summary>
		/// 目标对象们
		/// </summary>
		protected LongArray m_Targets;

		/// <summary>
		/// 技能释放位置
		/// </summary>
		protected Fix3 m_SkillPos;

		/// <summary>
		/// 技能触发器
		/// </summary>
		protected ATrigger m_Trigger;

		/// <summary>
		/// 技能选择器
		/// </summary>
		protected ASelector m_Selector;

		/// <summary>
		/// 技能表现器
		/// </summary>
		protected AImpactEffect[] m_Impacts;

		/// <summary>
		/// 技能表现器长度
		/// </summary>
		protected int m_ImpactLength;

		/// <summary>
		/// 行为树ID
		/// </summary>
		protected string m_BehaviourId;

		/// <summary>
		/// Maps a config deployer name to the type resolved as "ETHotfix." + name + "Deployer". A
		/// failed lookup is stored as null too, so it is not retried. Create reads and writes the
		/// map only inside a lock.
		/// </summary>
		private static Dictionary<string, Type> s_SkillDeployCache = new Dictionary<string, Type>();

		/// <summary>
		/// Only resets state here. The trigger, selector and impacts stay null until Init reads the
		/// config.
		/// </summary>
		public virtual void Awake()
		{
			SkillData = this.GetParent<SkillData>();
			m_ImpactLength = 0;
			m_BehaviourId = null;
			m_SkillPos = GlobalConstant.DefaultFix3;
		}

		/// <summary>
		/// The locked target array is owned by this deployer until ReleaseSkillEx takes it, so it
		/// is disposed here if no release used it.
		/// </summary>
		protected override void OnDisposed()
		{
			base.OnDisposed();
			ReleaseComp();
			if (m_Targets != null)
			{
				m_Targets.Dispose();
				m_Targets = null;
			}
			m_Target = null;
			m_SkillPos = GlobalConstant.DefaultFix3;
		}

		/// <summary>
		/// Clears the previous config's objects, so Init can run again without leaking the pooled
		/// impact array. Instant triggers are dropped without Dispose. The fields are nulled, so a
		/// second call does nothing more.
		/// </summary>
		private void ReleaseComp()
		{
			if (m_Trigger != null && !m_Trigger.IsInstant)
			{
				m_Trigger.Dispose(SkillData);
			}
			m_Trigger = null;
			m_Selector = null;
			if (m_Impacts != null)
			{
				Pools.Release(m_Impacts);
				m_Impacts = null;
				m_ImpactLength = 0;
			}
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public void Init()
		{
			// Releases the components built by any earlier Init before building new ones from the
			// current config.
			ReleaseComp();

			//技能触发器
			string trigger = SkillData.Config.SkillTriggerType;
			// Init is called on the result without a null check, so the factory must return a
			// trigger for every configured trigger type.
			m_Trigger = SkillDeployerFactory.CreateTrigger(trigger);
			m_Trigger.Init(SkillData);

			//技能选择器
			m_Selector = SkillDeployerFactory.CreateSelector(SkillData.Config.SelectorType);

			//技能表现器
			m_ImpactLength = SkillData.Config.ImpactEffects.Length;
			// With no impact entries, m_Impacts stays null and m_ImpactLength 0. Later methods
			// treat null impacts plus an empty behaviour id as nothing to deploy.
			if (m_ImpactLength > 0)
			{
				// The loops in this class use m_ImpactLength as their bound, not the array's
				// Length.
				m_Impacts = Pools.GetArray<AImpactEffect>(m_ImpactLength);
				for (int i = 0; i < m_ImpactLength; ++i)
				{
					m_Impacts[i] = SkillDeployerFactory.CreateImpact(SkillData.Config.ImpactEffects[i]);
				}
			}

			//行为树
			m_BehaviourId = SkillData.Config.BehaviorId;
		}

		/// <summary>
		/// True when there is no battlefield or the battlefield reports this release as unusable.
		/// It is rechecked after every await, because the release can end while a step is
		/// suspended.
		/// </summary>
		public bool UnAvailable(long releaseID)
		{
			return BattleField == null || BattleField.UnAvailableSkill(releaseID);
		}

		/// <summary>
		/// 技能触发条件检查（不包含自触发检查）
		/// </summary>
		/// <param name="isAuto"></param>
		/// <returns></returns>
		public bool IsBaseCheck(bool isAuto)
		{
			// Returns false when Init has not built a trigger.
			return m_Trigger?.BaseCheck(SkillData, isAuto) ?? false;
		}

		/// <summary>
		/// 是否被引用基础触发
		/// </summary>
		/// <param name="isAuto"></param>
		/// <returns></returns>
		public bool IsBaseTrigger(bool isAuto)
		{
			return m_Trigger?.BaseTrigger(SkillData, isAuto) ?? false;
		}

		/// <summary>
		/// 是否触发
		/// </summary>
		/// <param name="isAuto"></param>
		/// <returns></returns>
		public bool IsTrigger(bool isAuto)
		{
			// Without a trigger nothing can fire.
			if (m_Trigger == null)
			{
				return false;
			}

			//被引用的技能不能主动触发
			if (SkillData.Config.RefTriggerType > 0 || SkillData.Config.SkillTriggerType == "BattleCheck")
			{
				// Skills with a reference trigger type, or the "BattleCheck" trigger type, are
				// normally fired by other skills. They fire on their own only when their Other
				// data sets IncludeSelfTrigger.
				if (!SkillData.Other.QueryBoolean("IncludeSelfTrigger", false))
				{
					return false;
				}
			}
			return m_Trigger?.Trigger(SkillData, isAuto) ?? false;
		}

		/// <summary>
		/// 是否被引用触发
		/// </summary>
		/// <param name="isAuto"></param>
		/// <returns></returns>
		public bool IsRefTrigger(bool isAuto)
		{
			// A proxy skill always passes, even before Init and whatever its trigger.
			if (SkillData.Config.IsProxy)
			{
				return true;
			}
			if (m_Trigger == null || SkillData.Config.RefTriggerType == RefTriggerType.None)
			{
				return false;
			}

			//触发技能需要在触发后继续触发
			string trigger = SkillData.Config.SkillTriggerType;
			// For the empty or "Common" trigger, only the base trigger check runs, capped by
			// TriggerValue. For example, with TriggerValue 3 the check fails once NormalCount
			// reaches 3. A TriggerValue of 0 means no cap.
			if (string.IsNullOrEmpty(trigger) || trigger == "Common")
			{
				if (SkillData.Config.TriggerValue > 0 && SkillData.NormalCount >= SkillData.Config.TriggerValue)
				{
					return false;
				}
				return m_Trigger.BaseTrigger(SkillData, isAuto);
			}
			return m_Trigger?.Trigger(SkillData, isAuto) ?? false;
		}

		/// <summary>
		/// 选择目标对象
		/// </summary>
		public virtual LongArray GetSelectTargets(long releaseID)
		{
			// The caller owns the returned array. DoInvoke disposes it or hands its ownership on.
			if (UnAvailable(releaseID))
			{
				return null;
			}
			return m_Selector?.SelectTargets(SkillData, releaseID);
		}

		#region 施放技能
		
		/// <summary>
		/// 技能部署效果
		/// </summary>
		protected async ETTask DoImpacts(long releaseID, SubUnit target, RefCounter refCounter, int index)
		{
			// Per-target worker started by ImpactTargetsArrayNoWait. Every exit releases
			// refCounter exactly once, so the shared target array is disposed after the last
			// target finishes.
			if (BattleField == null)
			{
				if (refCounter != null)
				{
					refCounter.Release();
				}
				return;
			}

			// Keeps the release record alive while this unawaited coroutine runs. The matching
			// RefRelease sits in each exit path that finds the release still available.
			BattleField.SkillRelease.RefRetain(releaseID);
			if (!string.IsNullOrEmpty(m_BehaviourId))
			{
				// Behaviour tree path. The tree receives a ReleaseTask it completes itself, and
				// the code awaits that task before going on.
				var runtimeTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
				if (runtimeTree == null)
				{
					BattleField.SkillRelease.RefRelease(releaseID);
					if (refCounter != null)
					{
						refCounter.Release();
					}
					return;
				}
				var waitTask = ETTask.Create();
				runtimeTree.Init(SkillData.Config);
				runtimeTree.DData.Set("ReleaseTask", waitTask);
				runtimeTree.DData.SetBoolean("ImpactTarget", true);
				runtimeTree.DData.SetLong("Target", target.Id);
				runtimeTree.StartRoot();
				if (!waitTask.IsCompleted)
				{
					await waitTask;
				}
				if (!runtimeTree.IsDisposed)
				{
					if (runtimeTree.DData != null)
					{
						if (!runtimeTree.DData.QueryBoolean("AutoDispose"))
						{
							// Unless the tree marked itself AutoDispose, its disposal is handed to
							// the frame timer with a delay argument of 0 instead of being done
							// inline.
							runtimeTree.BattleField.FrameTimer.Delay(0, runtimeTree.Dispose);
						}
					}
				}
			}
			else
			{
				// Only per-target impacts run here, because ImpactTargetsArrayNoWait has already
				// run the array-only ones. A false result skips the remaining impacts for this
				// target only.
				for (int i = 0; i < m_ImpactLength; ++i)
				{
					if (!m_Impacts[i].OnlyArray)
					{
						if (!await m_Impacts[i].DoTarget(BattleField, releaseID, target))
						{
							break;
						}
					}
				}
			}

			//施放技能有受击触发判断
			if (!UnAvailable(releaseID))
			{
				// Hit triggers fire per target in this fixed order: SkillTarget, Target,
				// TargetNoLock.
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, target);
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Target, releaseID, target);
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.TargetNoLock, releaseID, target);
				BattleField.SkillRelease?.RefRelease(releaseID);
			}
			if (refCounter != null)
			{
				refCounter.Release();
			}
		}

		/// <summary>
		/// 施放效果
		/// </summary>
		public virtual async ETTask<bool> ImpactTargetsArrayNoWait(long releaseID, LongArray targets, bool noLock)
		{
			// A null list counts as success with nothing to do. noLock means this call owns
			// targets and must dispose it.
			if (targets == null)
			{
				return true;
			}

			// Nothing is configured to run, so an owned list is disposed at once.
			if (m_Impacts == null && string.IsNullOrEmpty(m_BehaviourId))
			{
				if (noLock)
				{
					targets.Dispose();
				}
				return true;
			}

			//不等待效果处理
			bool existTarget = targets.Length > 0;
			RefCounter refCounter = null;
			// One count per target. For example, with 3 targets each of the three DoImpacts calls
			// releases once, and the third release disposes the array and the counter.
			if (noLock && existTarget)
			{
				refCounter = Pool<RefCounter>.Take(true);
				refCounter.Retain(targets.Length);
				refCounter.SetZeroAction(() =>
				{
					targets.Dispose();
					refCounter.Dispose();
				});
			}
			// Array-only impacts are awaited in order before any per-target work starts. The first
			// false result stops the later array impacts.
			for (int i = 0; i < m_ImpactLength; ++i)
			{
				if (m_Impacts[i].OnlyArray)
				{
					if (!await m_Impacts[i].DoArray(BattleField, releaseID, targets))
					{
						break;
					}
				}
			}
			for (int i = 0; i < targets.Length; ++i)
			{
				// Per-target work is started without awaiting, so this method returns before the
				// impacts finish. GetUnit may hand DoImpacts a null unit.
				DoImpacts(releaseID, BattleField?.GetUnit(targets[i]), refCounter, i).Coroutine();
			}
			// An empty owned list has no counter to dispose it, so it is disposed here.
			if (noLock && !existTarget)
			{
				targets.Dispose();
			}
			return true;
		}

		/// <summary>
		/// 施放效果
		/// </summary>
		public virtual async ETTask<bool> ImpactTargetsArray(long releaseID, LongArray targets)
		{
			// Behaviour tree path. The tree gets its own copy of targets, so the caller can still
			// dispose the original.
			if (!string.IsNullOrEmpty(m_BehaviourId))
			{
				var runtimeTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
				if (runtimeTree == null)
					return true;
				var waitTask = ETTask.Create();
				runtimeTree.Init(SkillData.Config);
				runtimeTree.DData.Set("ReleaseTask", waitTask);
				if (targets != null)
                {
					runtimeTree.DData.Set("Targets", targets.Copy());
				}
				runtimeTree.StartRoot();
				if (!waitTask.IsCompleted)
				{
					await waitTask;
				}
				if (!runtimeTree.IsDisposed)
				{
					if (runtimeTree.DData != null)
					{
						if (!runtimeTree.DData.QueryBoolean("AutoDispose"))
						{
							runtimeTree.BattleField.FrameTimer.Delay(0, runtimeTree.Dispose);
						}
					}
				}
                // The tree can replace the target list. When the release record sets
                // IsUpdateTargets, the hit triggers below use its SkillTargets instead of the
                // original list.
                if (!UnAvailable(releaseID))
                {
					DData rData = BattleField.SkillRelease.Get(releaseID);
					if (rData.QueryBoolean("IsUpdateTargets"))
					{
						targets = rData.Query<LongArray>("SkillTargets");
					}
				}
			}
			else
			{
				// Without a behaviour id or impacts there is nothing to apply.
				if (m_Impacts == null)
				{
					return true;
				}
				// Impacts run strictly in order, each awaited. After an impact flagged
				// ResetTargets, the list is reloaded from the release record before the next one.
				// The reload happens even when that impact failed.
				for (int i = 0; i < m_ImpactLength; ++i)
				{
					//返回false后面的效果不处理
					bool failed = !await m_Impacts[i].DoArray(BattleField, releaseID, targets);
					if (!UnAvailable(releaseID))
					{
						if (m_Impacts[i].ResetTargets)
						{
							DData rData = BattleField.SkillRelease.Get(releaseID);
							targets = rData.Query<LongArray>("SkillTargets");
						}
					}
					//返回false后面的效果不处理
					if (failed)
					{
						break;
					}
				}
			}

			// A release that ended during the impacts reports false, and no triggers fire.
			if (UnAvailable(releaseID))
			{
				return false;
			}

			//效果角色们的触发判断
			if (targets != null && SkillData.SkillComponent != null)
			{
				var component = SkillData.SkillComponent;
				bool existSkillTarget = component.ExistTriggerSkill(RefTriggerType.SkillTarget, releaseID);
				bool existTarget = component.ExistTriggerSkill(RefTriggerType.Target, releaseID);
				bool existNoLock = component.ExistTriggerSkill(RefTriggerType.TargetNoLock, releaseID);
				for (int i = 0; i < targets.Length; ++i)
				{
					if (existSkillTarget)
					{
						component.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, BattleField.GetUnit(targets[i], true));
					}
					if (existTarget)
					{
						component.OnTriggerSkill(RefTriggerType.Target, releaseID, BattleField.GetUnit(targets[i], true));
					}
					else
					{
						BattleField.MsgManager.Publish<long, SubUnit>("SkilledTarget", releaseID, BattleField.GetUnit(targets[i], true));
					}
					if (existNoLock)
					{
						component.OnTriggerSkill(RefTriggerType.TargetNoLock, releaseID, BattleField.GetUnit(targets[i], true));
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 技能施放效果
		/// </summary>
		public async ETTask<bool> ImpactTarget(long releaseID, SubUnit target, bool noWait = false)
		{
			// Same "nothing configured" rule as the array paths.
			if (m_Impacts == null && string.IsNullOrEmpty(m_BehaviourId))
			{
				return true;
			}

			// With noWait the caller does not await this task, so the release record is retained
			// here and released on every exit below.
			if (noWait)
			{
				BattleField.SkillRelease.RefRetain(releaseID);
			}

			// Behaviour tree path for a single target. The target's id goes into the tree data,
			// and the tree's ReleaseTask is awaited.
			if (!string.IsNullOrEmpty(m_BehaviourId))
			{
				var runtimeTree = ETRuntimeTree.CreateSkill(SkillData.Unit, SkillData.Config.BehaviorId, releaseID);
				if (runtimeTree == null)
				{
					if (noWait)
					{
						BattleField.SkillRelease.RefRelease(releaseID);
					}
					return true;
				}
				var waitTask = ETTask.Create();
				runtimeTree.Init(SkillData.Config);
				runtimeTree.DData.Set("ReleaseTask", waitTask);
				runtimeTree.DData.SetBoolean("ImpactTarget", true);
				runtimeTree.DData.SetLong("Target", target.Id);
				runtimeTree.StartRoot();
				if (!waitTask.IsCompleted)
				{
					await waitTask;
				}
				if (!runtimeTree.IsDisposed)
				{
					if (runtimeTree.DData != null)
					{
						if (!runtimeTree.DData.QueryBoolean("AutoDispose"))
						{
							runtimeTree.BattleField.FrameTimer.Delay(0, runtimeTree.Dispose);
						}
					}
				}
			}
			else
			{
				// Array-only impacts receive a null list here. Per-target impacts receive target.
				// Any false result releases the noWait reference and returns false at once.
				for (int i = 0; i < m_ImpactLength; ++i)
				{
					if (m_Impacts[i].OnlyArray)
					{
						if (!await m_Impacts[i].DoArray(BattleField, releaseID, null))
						{
							if (noWait && !UnAvailable(releaseID))
							{
								BattleField.SkillRelease.RefRelease(releaseID);
							}
							return false;
						}
					}
					else if (!await m_Impacts[i].DoTarget(BattleField, releaseID, target))
					{
						if (noWait && !UnAvailable(releaseID))
						{
							BattleField.SkillRelease.RefRelease(releaseID);
						}
						return false;
					}

					//后面的效果有可能改变目标对象
					if (target == null && !UnAvailable(releaseID))
					{
						DData rData = BattleField.SkillRelease.Get(releaseID);
						target = BattleField.GetUnit(rData.QueryLong("SkillTarget"), true);
					}
				}
			}
			
			//施放技能有受击触发判断
			if (target != null)
			{
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.SkillTarget, releaseID, target);
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Target, releaseID, target);
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.TargetNoLock, releaseID, target);
			}
			if (noWait)
			{
				if (!UnAvailable(releaseID))
                {
					BattleField.SkillRelease.RefRelease(releaseID);
				}
			}
			return true;
		}

		/// <summary>
		/// Held until the next ReleaseSkillEx, which applies it to that release only.
		/// </summary>
		public void LockTarget(SubUnit target)
		{
			m_Target = target;
		}

		/// <summary>
		/// Takes ownership of targets, and any array locked earlier is disposed first.
		/// </summary>
		public void LockTargets(LongArray targets)
		{
			if (m_Targets != null)
			{
				m_Targets.Dispose();
				m_Targets = null;
			}
			m_Targets = targets;
		}

		/// <summary>
		/// 锁定施放的技能位置
		/// </summary>
		/// <param name="pos"></param>
		public void LockSkillPos(Fix3 pos)
		{
			m_SkillPos = pos;
		}

		/// <summary>
		/// DefaultFix3 marks "no locked position". A locked position overrides releasePos for one
		/// release and is then cleared.
		/// </summary>
		public void ReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
		{
			if (m_SkillPos != GlobalConstant.DefaultFix3)
			{
				releasePos = m_SkillPos;
				m_SkillPos = GlobalConstant.DefaultFix3;
			}
			if (GlobalConstant.PrintBattleLog)
			{
				// Logging is skipped for skills whose base CD is above 0 and at most 3, for
				// BeforeAtkReady skills, and for skills with NoLog set.
				Fix64 cd = SkillData.BaseSkillCD;
				if (cd <= 0 || cd > 3)
				{
					if (SkillData.Config.RefTriggerType != RefTriggerType.BeforeAtkReady && !SkillData.Other.QueryBoolean("NoLog"))
					{
						BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(SkillData.Unit.UnitId)}]释放技能[{SkillData.SkillID}]:  {releasePos} {inSelf} {isNormal} {mainID}", SkillData.Unit.IsEnemy);
					}
				}
			}
			OnReleaseSkill(releasePos, inSelf, isNormal, mainID);
		}

		/// <summary>
		/// 施放技能
		/// </summary>
		/// <param name="releasePos">技能释放位置，对应clickPos</param>
		/// <param name="inSelf">是否在自身释放</param>
		/// <param name="isNormal">是否是常规施放</param>
		public virtual void OnReleaseSkill(Fix3 releasePos, bool inSelf, bool isNormal, long mainID)
		{
			ReleaseSkillEx(releasePos, inSelf, isNormal, mainID);
		}

		/// <summary>
		/// 释放技能
		/// </summary>
		/// <param name="releasePos">释放位置</param>
		/// <param name="inSelf">目标对象是自身</param>
		/// <param name="isNormal">常规施放</param>
		/// <param name="mainID">同时释放技能的主ID</param>
		public void ReleaseSkillEx(Fix3 releasePos, bool inSelf = false, bool isNormal = true, long mainID = 0)
		{
			//2.检查是否有锁定EventData
			SubUnit target = m_Target;
			// Locked targets are taken and the fields cleared, so they apply to this release only.
			// Ownership of targets passes to the release record of the first hit.
			LongArray targets = m_Targets;
			m_Target = null;
			m_Targets = null;

			//3.设置技能施放状态
			SkillData.IsRelease = true;
			
			//4.判断是否需要设置锁定音骑技能
			bool setInSkill = false;
			// Active skills, skills with an attack animation, and exclusive skills put the unit
			// into the in-skill state. The first hit then copies this flag onto the main release
			// record once.
			if (SkillData.Config.SkillReleaseType == SkillReleaseType.Active || SkillData.Config.AttackAnim > 0 || SkillData.Config.Other.QueryBoolean("IsExclusive", false))
			{
				SkillData.SkillComponent?.SetInSkill(true);
				setInSkill = true;
			}

			// existMain records whether the caller supplied a main ID. If not, a new one is
			// generated, and the first hit uses it as its own release ID.
			bool existMain = mainID > 0;
			//5.释放技能
			if (mainID == 0)
			{
				mainID = BattleField.IDGenerater.Get();

				//release call
				SkillData.OnReleaseAction?.Invoke();

				// A main skill announces its release with a message chosen by the unit's race,
				// then publishes the main-skill start.
				if (SkillData.IsMainSkill)
				{
					switch (SkillData.Unit.RefData.UnitRace)
					{
						case UnitRace.Demigod:
							BattleField.MsgManager.Publish("ReleaseDemigodSkill", SkillData.UnitIID);
							break;
						case UnitRace.Human:
							BattleField.MsgManager.Publish("ReleaseHumanSkill", SkillData.UnitIID);
							break;
						case UnitRace.Demon:
							BattleField.MsgManager.Publish("ReleaseDemonSkill", SkillData.UnitIID);
							break;
						case UnitRace.Elf:
							BattleField.MsgManager.Publish("ReleaseElfSkill", SkillData.UnitIID);
							break;
						case UnitRace.Darkin:
							BattleField.MsgManager.Publish("ReleaseDarkinSkill", SkillData.UnitIID);
							break;
						case UnitRace.Machinery:
							BattleField.MsgManager.Publish("ReleaseMachinerySkill", SkillData.UnitIID);
							break;
						case UnitRace.OtherWorld:
							BattleField.MsgManager.Publish("ReleaseOtherWorldSkill", SkillData.UnitIID);
							break;
					}
					BattleField?.MsgManager.Publish("BattleCheckStartMainSkill", SkillData);
				}
			}
			SkillData.IsNormal = isNormal;

			//刷新技能播放动画
			SkillData.RefreshSkillAnim();

			// curWave is shared by every CreateSkill call, so each call takes the next wave
			// number.
			int curWave = 1;
			int wave = SkillData.Wave;

			//释放波数
			if (wave <= 1)
			{
				CreateSkill();
				return;
			}

			//设置波数间隔时间
			Fix64 waveTime = SkillData.Config.SkillWaveTime;
			if (waveTime > 0)
			{
				BattleField.FrameTimer.Repeat(0, waveTime.MilliSec(), wave, CreateSkill);
			}
			else
			{
				for (int i = 0; i < wave; ++i)
				{
					CreateSkill();
				}
			}
			//创建技能
			void CreateSkill()
			{
				// Timer callbacks may run after the deployer or its unit is gone, so each wave
				// checks again.
				if (IsDisposed || !SkillData.UnitAvailable)
				{
					return;
				}

				//检查直接表现次数
				int skillCount = 1;
				// ComboProb of 100 or more gives ComboMax hits, and at least 1. Otherwise hits are
				// added while each roll stays below ComboProb, up to ComboMax. For example, with
				// ComboMax 3, the first roll that is not below ComboProb ends the combo early.
				if (SkillData.Config.ComboProb > 0)
				{
					if (SkillData.Config.ComboProb >= 100)
					{
						skillCount = Mathf.Max(1, SkillData.Config.ComboMax);
					}
					else
					{
						skillCount = 1;
						while (skillCount < SkillData.Config.ComboMax)
						{
							if (SkillData.Unit.Random.Next(Fix64.hundred, 10000) >= SkillData.Config.ComboProb)
							{
								break;
							}
							++skillCount;
						}
					}
				}

				//顺序释放技能
				int tempWave = curWave++;
				int index = 1;
				if (skillCount > 1)
				{
					// Combo hits are spaced 0.25 seconds apart.
					const float sec = 0.25f;
					BattleField.FrameTimer.Repeat(0, sec.MilliSec(), skillCount, RepeatFunc);
				}
				else
				{
					RepeatFunc();
				}

				void RepeatFunc()
				{
					if (IsDisposed || !SkillData.UnitAvailable)
					{
						return;
					}

					// Only the very first hit across all waves reuses mainID as its release ID.
					// Later hits get fresh IDs and are dropped if the main release has already
					// ended.
					long id = 0;
					if (!existMain)
					{
						existMain = true;
						id = mainID;
						if (SkillRelease.SkillDebug && SkillData.Config.MainID == SkillRelease.SkillDebugID)
						{
							Log.Info($"技能[{SkillData.SkillID}]开始引用： {mainID}");
						}
					}
					else
					{
						if (BattleField.UnAvailableSkill(mainID))
                        {
							return;
                        }
						id = BattleField.IDGenerater.Get();
					}
					DData rData = CreateReleaseData(id, mainID, target, targets);

					//更新释放数据
					rData.Set("Position", releasePos + SkillData.WaveOffset * (tempWave - 1));
					rData.SetBoolean("InSelf", inSelf);
					rData.SetInt("Wave", tempWave);
					rData.SetInt("MaxWave", wave);
					rData.SetInt("AtkIndex", index);
					rData.SetInt("MaxAtkIndex", skillCount);
					
					// The first hit retains the main record and the last hit releases it, which
					// keeps the main record alive across all hits. For example, with 2 waves and 3
					// hits in the last wave, the retain happens at (1,1) and the release at (2,3).
					if (tempWave == 1 && index == 1)
					{
						BattleField.SkillRelease.RefRetain(mainID);
					}
					if (tempWave == wave && index == skillCount)
					{
						BattleField.SkillRelease.RefRelease(mainID);
					}

					//标记锁定使用技能
					if (setInSkill && !UnAvailable(mainID))
					{
						BattleField.SkillRelease.Get(mainID)?.SetBoolean("InSkill", true);
						setInSkill = false;
					}
					// Combo scaling. SkillDamage is multiplied by (ComboDamage/100) to the power
					// (index minus 1). For example, with ComboDamage 80 the third hit deals 0.8^2
					// = 0.64 of the base. With ComboDamage 0 the factor is 1.
					Fix64 damagePercent = rData.QueryFix64("SkillDamage");
					damagePercent *= (SkillData.Config.ComboDamage > 0 ? Fix64.Pow(SkillData.Config.ComboDamage / 100f, index - 1) : Fix64.one);
					rData.SetFix64("SkillDamage", damagePercent);

					DeploySkill(id, false);

					// The extra damage percent is cleared after each hit is deployed, so it
					// applies to one hit only.
					SkillData.ExtDamagePercent = Fix64.zero;
					++index;
				}
			}
		}

		/// <summary>
		/// 创建数据
		/// </summary>
		/// <param name="releaseID"></param>
		/// <param name="mainID"></param>
		/// <param name="target"></param>
		public DData CreateReleaseData(long releaseID, long mainID = 0L, SubUnit target = null, LongArray targets = null)
		{
			DData rData = null;
			try
			{
				// An ID of 0 means a new ID is generated for this record.
				if (releaseID == 0L)
				{
					releaseID = BattleField.IDGenerater.Get();
				}
				rData = BattleField.SkillRelease.Create(releaseID);
				var parent = rData;
				rData.Set("SkillData", SkillData);
				rData.Set("Config", SkillData.Config);
				rData.SetInt("BattleType", (int)SkillData.BattleType);

				//addRefer
				if (mainID == 0L)
				{
					mainID = releaseID;

					//技能释放引用调试
					if (SkillRelease.SkillDebug && SkillData.Config.MainID == SkillRelease.SkillDebugID)
					{
						Log.Info($"技能[{SkillData.SkillID}]开始引用： {mainID}");
					}
				}
				else if (mainID != releaseID)
				{
					if (!UnAvailable(mainID))
					{
						parent = BattleField.SkillRelease.Get(mainID);
						var mainSkillData = parent.Query<SkillData>("SkillData");
						if (mainSkillData != null && mainSkillData.IsMainSkill)
						{
							SkillData.IsMainRefSkill = true;
						}
						BattleField.SkillRelease.RefRetain(mainID);
						BattleField.SkillRelease.AddReleaseAction(releaseID, ()=> {
							BattleField?.SkillRelease?.RefRelease(mainID);
						});
					}
					else
					{
						mainID = releaseID;
						Log.Error($"[{m_BehaviourId??"x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗|{BattleField?.BattleType ?? default(BattleType)} 战斗状态|{BattleField?.State??BattleState.None}, {this.IsDisposed}, {SkillData.IsDisposed}");
					}
				}

				//skillBegin
				if (mainID == releaseID && SkillData.IsMainSkill)
				{
					SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.StartMainSkill, SkillData.Unit, null);
					SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.AtkAndSkill, SkillData.Unit, null);
					SingleComponent<BuffHelper>.Instance.ReleaseBuff(BattleField, SkillData.Unit.Id, 0, MethodTriggerType.AtkAndSkill, 0);
				}

				// Default wave and hit values. ReleaseSkillEx overwrites them per hit.
				rData.SetLong("MainIID", mainID);
				rData.Set("SkillDataID", SkillData.InstanceId);
				rData.Set("Position", SkillData.Unit.Position);
				rData.SetInt("Wave", 1);
				rData.SetInt("MaxWave", Mathf.Max(1, SkillData.Config.SkillWave));
				rData.SetInt("AtkIndex", 1);
				rData.SetInt("MaxAtkIndex", 1);
				rData.SetInt("SkillReleaseCount", SkillData.NormalCount);

				//技能释放伤害
				if (!string.IsNullOrEmpty(m_BehaviourId))
				{
					rData.SetFix64("ReleaseDamage", SkillData.GetDamage(SkillData.Config.DamagePercent));
					if (mainID != releaseID)
					{
						rData.SetFix64("SkillDamage", parent.QueryFix64("SkillDamage"));
					}
					else
					{
						rData.SetFix64("SkillDamage", Fix64.one + SingleComponent<SkillHelper>.Instance.GetDamagePercent(SkillData.Config, SkillData.Unit.UnitData));
					}
				}
				else
				{
					rData.SetFix64("ReleaseDamage", SkillData.DamagePercent);
					rData.SetFix64("SkillDamage", Fix64.one);
				}

				//锁定目标
				if (target != null)
				{
					rData.SetLong("SkillTarget", target.Id);
				}
				if (targets != null)
				{
					// The main record keeps the passed array itself. Each child record stores a
					// copy.
					if (mainID == releaseID)
                    {
						rData.Set("SkillTargets", targets);
                    }
                    else
                    {
						rData.Set("SkillTargets", targets.Copy());
					}
				}

				//增加引用
				SkillData.RetainCounter();
			}
			catch (Exception e)
			{
				if (SkillData == null || SkillData.IsDisposed)
				{
					Log.Error($"[{m_BehaviourId ?? "x"}]技能为空：{e}");
				}
				else if (BattleField == null)
                {
					Log.Error($"[{m_BehaviourId ?? "x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗为空|{SkillData.BattleField?.BattleType ?? default(BattleType)} 战斗状态|{SkillData.BattleField?.State??BattleState.None}, {this.IsDisposed} {e}");
                }
                else
                {
					Log.Error($"[{m_BehaviourId ?? "x"}]{SkillData.SkillID} 释放技能的主Id不可用, 战斗|{BattleField.BattleType} 战斗状态|{BattleField.State}, {this.IsDisposed} {e}");
				}
			}
			return rData;
		}

		/// <summary>
		/// 技能初始化（技能释放前没有技能CD， 只执行Init一次）
		/// </summary>
		/// <param name="releaseID"></param>
		public void SkillInit(long releaseID)
		{
			// Works on the skill's main release data, not on the record for releaseID.
			DData mainSkillData = SkillData.GetReleaseData(false);
			bool isInit = mainSkillData.QueryBoolean("IsInit", false);
			// Runs once per main release data. It fires the Init trigger and, when DisableTime is
			// above 0, schedules Disable at the current fixed time plus that many milliseconds.
			if (!isInit)
			{
				SkillData.SkillComponent?.OnTriggerSkill(RefTriggerType.Init, SkillData.ReleaseID, null);
				mainSkillData.SetBoolean("IsInit", true);

				//技能的禁用时效
				Fix64 disableTime = SkillData.Other.QueryFix64("DisableTime");
				if (disableTime > 0)
				{
					BattleField.FrameTimer.Delay(BattleField.FrameTimer.FixedMSTime + disableTime.MilliSec(), () =>
					{
						mainSkillData.SetBoolean("Disable", true);
					});
				}
			}

			// A pending OnNewReleseAction runs once and is removed. Then the current release ID is
			// recorded.
			var action = mainSkillData.Query<Action>("OnNewReleseAction");
			if (action != null)
			{
				action();
			}
			mainSkillData.Remove("OnNewReleseAction");
			mainSkillData.SetLong("InReleaseId", releaseID);
		}

		/// <summary>
		/// 技能施放
		/// </summary>
		/// <param name="releaseID">施放ID</param>
		/// <param name="isCustom">是否自定义施放</param>
		public virtual void DeploySkill(long releaseID, bool isCustom = true)
		{
			// Needs impacts or a behaviour id. Without either it logs a config error, unless the
			// deployer is disposed.
			bool existGraph = !string.IsNullOrEmpty(m_BehaviourId);
			if (m_Impacts == null && !existGraph)
			{
				if (!IsDisposed)
				{
					Log.Error($"[{SkillData.SkillID}] 技能释放方式错误，请重新配置SkillConfig！");
				}
				return;
			}
			// isCustom is true for calls from outside ReleaseSkillEx, which passes false. Only
			// those are logged as custom releases.
			if (isCustom && GlobalConstant.PrintBattleLog && !SkillData.Other.QueryBoolean("NoLog"))
			{
				BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(SkillData.Unit.UnitId)}]自定义释放技能[{SkillData.SkillID}]", SkillData.Unit.IsEnemy);
			}
			DoDeploy(releaseID).Coroutine();
		}

		/// <summary>
		/// Runs without being awaited by DeploySkill. Each stage returning false ends the release
		/// without running the later stages.
		/// </summary>
		protected async ETVoid DoDeploy(long releaseID)
		{
			//技能初始化
			SkillInit(releaseID);

			//开始
			if (!await OnStart(releaseID))
			{
				return;
			}

			//调用
			if (!await OnInvoke(releaseID))
            {
				return;
            }

			//结束
			await OnAfter(releaseID);
		}

		/// <summary>
		/// 技能施放初始化 播放施放特效之前
		/// </summary>
		protected virtual async ETTask<bool> OnStart(long releaseID)
		{
			// Stops early when the release has already ended.
			if (UnAvailable(releaseID))
			{
				return false;
			}

			//锁定
			if (SkillData.Other.QueryBoolean("CustomComb"))
			{
				SkillData.Unit.BarComponent?.ShowBar(false);
				SkillData.Unit.AddCanSelect();
				SkillData.Unit.RefreshCustomAI(true);
			}

			//记录释放时间
			if (SkillData.Other.QueryBoolean("IsForeverCD"))
			{
				if (SkillData.Unit?.BattleData != null)
				{
					string key = $"SkillReleaseTime_{SkillData.SkillID}";
					SkillData.Unit.BattleData.SetOther(key, BattleField.FrameTimer.FixedTime);
				}
			}

			//施放技能的预处理，如巫女的主动技能动画
			await SingleComponent<SkillHelper>.Instance.PreSkill(BattleField, releaseID);

			// PreSkill can take time, so availability is checked again afterwards.
			if (UnAvailable(releaseID))
			{
				return false;
			}

			//释放Buff
			if (SkillData.IsMainSkill)
			{
				SkillData.Unit.BuffComponent?.ReleaseBuff(MethodTriggerType.SkillRelease);
			}

			SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.Start, releaseID, null);
			return true;
		}

		/// <summary>
		/// 播放技能施放特效完成，技能开始调用
		/// </summary>
		protected virtual async ETTask<bool> OnInvoke(long releaseID)
		{
			if (UnAvailable(releaseID))
			{
				return false;
			}
			DData releaseData = BattleField.SkillRelease.Get(releaseID);
			SubUnit lockTarget = BattleField.GetUnit(releaseData.QueryLong("SkillTarget"), true);
			LongArray lockTargets = releaseData.Query<LongArray>("SkillTargets");

			//技能表现启动
			SingleComponent<SkillHelper>.Instance.PlayReleaseView(SkillData);

			//技能释放次数
			Fix64 checkTime = 0;
			int count = 1;
			if (SkillData.LastTime > 0 && SkillData.Config.CheckTime > 0)
			{
				checkTime = SkillData.Config.CheckTime;
				count = Fix64.Floor(SkillData.LastTime / checkTime).int_value;
			}
			else if (SkillData.Config.ShootCount > 0)
			{
				checkTime = SkillData.Config.ShootInterval;
				count = SkillData.Config.ShootCount;
			}

			//伤害计算
			if (count > 1)
			{
				for (int i = 0; i < count; ++i)
				{
					// InvokeIndex counts passes on the release record.
					releaseData.AddInt("InvokeIndex");

					if (!await DoInvoke(releaseID, lockTarget, lockTargets))
					{
						return false;
					}

					//死亡结束
					if (UnAvailable(releaseID))
					{
						return false;
					}

					// LockOnce drops the locked list after the first pass, so later passes fall
					// back to the selector.
					if (releaseData.QueryBoolean("LockOnce"))
					{
						lockTargets = null;
					}

					//目标死亡
					if (lockTarget != null && lockTarget.IsDie && !SkillData.Other.QueryBoolean("SelectDieTarget"))
					{
						break;
					}

					//等待下一次
					if (checkTime > 0 && i < count - 1)
					{
						if (SkillData.Config.SkillSubType == SkillSubType.Shoot_RandomInteval)
						{
							await BattleField.FrameTimer?.WaitAsync((SkillData.Unit.Random.Next(checkTime, 10000).MilliSec()));
						}
						else
						{
							await BattleField.FrameTimer.WaitAsync(checkTime.MilliSec());
						}
					}
				}
			}
			else
			{
				if (!await DoInvoke(releaseID, lockTarget, lockTargets))
				{
					return false;
				}
			}
			return true;
		}

		protected virtual async ETTask<bool> DoInvoke(long releaseID, SubUnit lockTarget, LongArray lockTargets)
        {
			if (UnAvailable(releaseID))
			{
				return false;
			}

			//呼到技能效果上
			bool noWaitImpacts = SkillData.Other.QueryBoolean("NoWaitImpacts");
			// A locked single target goes to ImpactTarget. In no-wait mode it is started
			// unawaited, and the noWait flag makes it retain the release itself.
			if (lockTarget != null)
			{
				if (noWaitImpacts)
				{
					ImpactTarget(releaseID, lockTarget, noWaitImpacts).Coroutine();
				}
				else if (!await ImpactTarget(releaseID, lockTarget))
				{
					return false;
				}
			}
			else
			{
				// Without a locked list, the selector picks targets. A null result is a failure
				// only when a selector type is configured.
				LongArray targets = lockTargets ?? GetSelectTargets(releaseID);
				if (targets == null && SkillData.Config.SelectorType != SelectorType.None)
				{
					return false;
				}
				if (noWaitImpacts)
				{
					// A list made by the selector is owned and passed as noLock for disposal. The
					// locked list stays owned by the release record.
					await ImpactTargetsArrayNoWait(releaseID, targets, targets != null && targets != lockTargets);
				}
				else
				{
					bool failed = !await ImpactTargetsArray(releaseID, targets);
					// Only a selector-made list is disposed here, after the awaited impacts
					// finish.
					if (targets != null && targets != lockTargets)
					{
						targets.Dispose();
					}
					if (failed)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 技能施放结束，计算伤害结束回调
		/// </summary>
		protected virtual async ETTask<bool> OnAfter(long releaseID)
		{
			if (UnAvailable(releaseID))
			{
				return false;
			}
			SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.After, releaseID, null);
			if (UnAvailable(releaseID))
			{
				return false;
			}

			// NoCheckAtkIndex makes this record count as the last hit of its wave.
			DData rData = BattleField.SkillRelease.Get(releaseID);
			int wave = rData.QueryInt("Wave");
			int maxWave = rData.QueryInt("MaxWave");
			int atkIndex = rData.QueryInt("AtkIndex");
			int maxAtkIndex = rData.QueryInt("MaxAtkIndex");
			if (rData.QueryBoolean("NoCheckAtkIndex"))
			{
				atkIndex = maxAtkIndex;
			}
			
			//主ID结束
			if (wave == maxWave && atkIndex == maxAtkIndex)
			{
				if (rData.QueryBoolean("IsEnd"))
				{
					BattleField.SkillRelease.RefRelease(releaseID);
				}
				else
				{
					SkillData.Unit.SkillComponent?.OnTriggerSkill(RefTriggerType.LastAfter, releaseID, null);
					if (UnAvailable(releaseID))
					{
						return false;
					}
					SkillData.AfterRelease(releaseID);
				}
			}
			else
			{
				BattleField.SkillRelease.RefRelease(releaseID);
			}

			//自定义解锁组合
			if (SkillData.Other.QueryBoolean("CustomComb"))
			{
				SkillData.Unit.BarComponent?.ShowBar(true);
				SkillData.Unit.ReleaseCanSelect(-1);
				SkillData.Unit.RefreshCustomAI(false);
			}
			await ETTask.CompletedTask;
			return true;
		}
		#endregion

		/// <summary>
		/// 通过战斗技能配置创建技能
		/// </summary>
		public static SkillDeployer Create(SkillData skillData)
		{
			// An empty deployer name gives the base class. Otherwise the name is resolved through
			// the locked cache.
			SkillDeployer skillDeployer = null;
			string className = skillData.Config.SkillDeployerType;

			//没有自定义继承类时使用基类
			if (string.IsNullOrEmpty(className))
			{
				skillDeployer = skillData.AddComponent<SkillDeployer>();
			}
			else
			{
				lock (s_SkillDeployCache)
				{
					if (!s_SkillDeployCache.ContainsKey(className))
					{
						Type type = Type.GetType("ETHotfix." + className + "Deployer");
						s_SkillDeployCache[className] = type;
					}

					// If the cached type is not a SkillDeployer, the as-cast yields null and
					// Create returns null.
					skillDeployer = skillData.AddComponent(s_SkillDeployCache[className]) as SkillDeployer;
				}
			}
			return skillDeployer;
		}
	}
}
