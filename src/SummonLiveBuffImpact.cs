/*
 * Ties a buff on the target to the number of live summons from the caster's master summoning
 * skill. Only summoned casters act. If CheckLive reports exactly one summon, the buff is applied
 * with this release. An OnDead handler later calls AddBuff with the flag false on the target once
 * the count reaches zero.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 赋于召唤物生存Buff，只有召唤物有BuffState
	/// </summary>
	public class SummonLiveBuffImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return true;
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData = releaseData.Query<SkillData>("SkillData");
			//表示召唤技能的BuffState
			var masterID = skillData.Unit.MasterID;
			var masterSkill = skillData.Unit.UnitData.MasterSkill;
			if (skillData.Unit.IsSummon)
			{
				// The check is for exactly 1, so the buff is applied only while this is the sole
				// recorded summon.
				if (CheckLive(battleField, masterID, masterSkill) == 1)
				{
					SingleComponent<SkillHelper>.Instance.AddBuff(skillData, target, true, releaseID, false, true);
				}

				// Only IDs and values are captured. The handler looks the unit up again at death
				// time, so a target that is already gone is skipped.
				var targetId = target.Id;
				skillData.Unit.OnDead += () =>
				{
					if (CheckLive(battleField, masterID, masterSkill) == 0)
					{
						var master = battleField.GetUnit(targetId, true);
						if (master != null)
						{
							SingleComponent<SkillHelper>.Instance.AddBuff(skillData, master, false, 0, false, true);
						}
					}
				};
			}
			
			await ETTask.CompletedTask;
			return true;
		}

		/// <summary>
		/// Returns the length of the master skill's SummonUnit array, or 0 when the master, its
		/// skill component, that skill or the array is missing.
		/// </summary>
		private int CheckLive(BaseBattleField battleField, long masterID, int masterSkill)
		{
			var master = battleField.GetUnit(masterID, true);
			if (master != null && master.SkillComponent != null)
			{
				var masterSkillData = master.SkillComponent.GetSkillData(masterSkill);
				//有设置召唤
				if (masterSkillData != null && masterSkillData.SummonUnit != null)
				{
					return masterSkillData.SummonUnit.Length;
				}
			}
			return 0;
		}
	}
}
