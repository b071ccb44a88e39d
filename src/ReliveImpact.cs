/*
 * Revives a dead target. It checks that revival is allowed, computes the revival HP and spawn
 * position, marks the unit InRelive, and waits the skill's LastTime. It then re-initialises the
 * unit at that position, sets its HP and records the amount in the damage statistics. After a
 * further 200 ms wait it rebuilds the unit's behaviour through UnitFactory. If the battle ends
 * during either wait, it returns false.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public class ReliveImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			if (target == null || !target.IsDie || target.UnitData == null) //复活不需要查验Enable与技能停止, 需要检查单位清除
				return true;

			// Units flagged CantRelive, or carrying an UnableRelive buff, stay dead, and the step
			// still reports success.
			if (target.UnitData.CantRelive || (target.BuffComponent?.UnableRelive ?? false))
				return true;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			//复活延迟
			var waitTime = skillData.LastTime;
			var liveHp = GetLiveHp(skillData, target);
			if (liveHp <= 0)
			{
				Log.Error("复活的血量为0，请检查");
				return false;
			}
			var position = GetLivePos(releaseData, target);
			// The spawn position and the InRelive flag are set before the delay, so they are
			// already on the unit while the revival waits.
			target.BattleData.SetOther("RelivePos", position);
			target.InRelive = true;
			if (waitTime > 0)
			{
				await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(waitTime));
				if (!skillData.BattleField.InBattle)
					return false;
			}
			
			battleField.MsgManager.Publish("UnitAliveState", target.Id, true);
			target.Init(target.UnitData, position);
			target.BattleField.BattleUnit?.RefreshDieUnits();
			target.LifeComponent?.FixHp(liveHp);
			target.DamageCount(skillData.Unit, liveHp, 2, skillData.GetSkillKind()); //记入统计

			await target.BattleField.FrameTimer.WaitAsync(200);
			if (!skillData.BattleField.InBattle)
				return false;
			
			//resume behavior
			UnitFactory.Create(target, target.UnitType);
			await ETTask.CompletedTask;
			return true;
		}

		/// <summary>
		/// Uses the full MaxHp unless OtherValue is positive, in which case OtherValue is a
		/// percentage. For example, OtherValue 50 with MaxHp 2000 gives 1000. A percentage small
		/// enough to truncate to 0 makes Execute log an error and return false.
		/// </summary>
		int GetLiveHp(SkillData skillData, SubUnit target)
		{
			int hp = target.MaxHp;
			if (skillData.OtherValue > 0)
			{
				hp = (skillData.OtherValue / 100 * hp).int_value;
			}
			return hp;
		}
		
		/// <summary>
		/// 获取复活位置, 指定投放行，投放在自己身上，投放在指定坐标
		/// </summary>
		/// <param name="releaseData"></param>
		/// <param name="target"></param>
		/// <returns></returns>
		Fix3 GetLivePos(DData releaseData, SubUnit target)
		{
			SkillData skillData = releaseData.Query<SkillData>("SkillData");
			// Starts from the release Position. The offset rule and the row rule below may each
			// change it, and the target's own position is used only when neither rule applies.
			var position = releaseData.Query<Fix3>("Position");
			bool useTargetPos = true;
			//投放在自己身上
			if (skillData.Config.HitBackDist != 0f)
			{
				// Shifts the point along x by Forward times HitBackDist, measured from the release
				// position.
				position     += skillData.Forward*skillData.Config.HitBackDist*Fix3.right;
				useTargetPos =  false;
			}
			//指定投放行
			if (skillData.Config.SummonRows.Length > 0)
			{
				bool isLand = !(target.UnitData.Site == (int)MapSite.Air);
				//生成行号
				int summonRow = 0;
				if (isLand)
				{
					//连续计数，地面第XXX个敌人
					int landIndex = releaseData.QueryInt("LandUnitIndex", 0);
					// Land and air revivals keep separate counters on the release data, so each
					// later revival in the same release reads the next SummonRows entry. Once a
					// counter passes the end of the array, the row stays 0.
					if (skillData.Config.SummonRows.Length > landIndex)
					{
						summonRow = skillData.Config.SummonRows[landIndex];
					}
					releaseData.AddInt("LandUnitIndex", 1);
				}
				else
				{
					// 解锁个数修正
					int airIndex = skillData.SkillCount + releaseData.QueryInt("AirUnitIndex", 0);
					// The air counter is offset by SkillCount. For example, SkillCount 1 with one
					// earlier air revival reads SummonRows[2].
					if (skillData.Config.SummonRows.Length > airIndex)
					{
						summonRow = skillData.Config.SummonRows[airIndex];
					}
					releaseData.AddInt("AirUnitIndex", 1);
				}
				// Only y is replaced. x keeps the release position or the HitBackDist offset from
				// above.
				position.y = SingleComponent<MapComponent>.Instance.GetLoadY(summonRow, isLand, skillData.BattleField);
				useTargetPos = false;
			}
			//本身位置
			if (useTargetPos)
			{
				position = target.Position;
			}

			return position;
		}
	}
}
