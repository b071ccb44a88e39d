/*
 * Launches a skill shot. With a null target array, it fires from the caster's arrow offset at the
 * release Position and waits out the flight. Otherwise it defers to the base ExecuteArray. Execute
 * spawns a bullet from the caster at the given target.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 单次发射目标技能
	/// </summary>
	public class ShootImpact : AImpactEffect
	{
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			var releaseData = battleField.SkillRelease.Get(releaseID);
			// LockOnce is set before the branch, so it is on the release data for both the
			// position shot and the target path.
			releaseData.SetBoolean("LockOnce", true);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			//先找坐标特效
			if (targets == null)
			{
				var endPos      = releaseData.Query<Fix3>("Position");
				var startPos    = skillData.Position+skillData.Unit.UnitData.ArrowOffset;
				//发射
				var totalTime = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos, 0);
				
				await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(totalTime));
				return true;
			}

			return await base.ExecuteArray(battleField, releaseID, targets);
		}
		
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData = releaseData.Query<SkillData>("SkillData");
			var damage = releaseData.QueryFix64("SkillDamage");
			// The damage is SkillDamage multiplied by GetExtDamage for this target and release, so
			// each target can receive a different amount.
			BulletFactory.SkillShoot(skillData.Unit, target, skillData, damage*SingleComponent<SkillHelper>.Instance.GetExtDamage(skillData, target, releaseID), releaseID);

			await ETTask.CompletedTask;
			return true;
		}
	}
}
