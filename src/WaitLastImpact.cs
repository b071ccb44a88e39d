/*
 * Holds a release for the skill's LastTime. The batch step calls ExecuteEx with a null target, and
 * the per-target step does the same but only when given a target, so the wait is identical either
 * way. ExecuteEx returns false if the skill is already unavailable.
 */
using ETModel;

namespace ETHotfix
{
	//持续效果, 专门用于等待持续时间
	public class WaitLastImpact : AImpactEffect
	{
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			return await ExecuteEx(battleField, releaseID, null);
		}
		
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return true;
			return await ExecuteEx(battleField, releaseID, null);
		}
		
		public async ETTask<bool> ExecuteEx(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var skillData = battleField.SkillRelease.Get(releaseID).Query<SkillData>("SkillData");
			await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(skillData.LastTime));
			return true;
		}
	}
}
