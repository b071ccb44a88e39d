/*
 * Re-selects a skill release's targets in one batch step. It can move the release Position onto
 * the caster, then asks the deployer for a fresh target array. It disposes the previous
 * SkillTargets array and stores the new one in its place. The per-target Execute does nothing, so
 * all the work happens in ExecuteArray.
 */
using ETModel;

namespace ETHotfix
{
	public class RealSelectImpact : AImpactEffect
	{
		public override bool ResetTargets => true;
		
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			// IsSelfPos is optional in Other and defaults to false. When false, the release
			// Position stays as it was before this step.
			if (skillData.Other.QueryBoolean("IsSelfPos", false))
			{
				releaseData.Set("Position", skillData.Unit.Position);
			}
			//以新的为准
			var releaseTargets = skillData.Deployer.GetSelectTargets(releaseID);
			
			//传入的目标数组释放，相当于变形
			var oldTargets = releaseData.Query<LongArray>("SkillTargets");
			oldTargets?.Dispose();
			releaseData.Set("SkillTargets", releaseTargets);

			await ETTask.CompletedTask;
			return true;
		}

		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			await ETTask.CompletedTask;
			return true;
		}
	}
}
