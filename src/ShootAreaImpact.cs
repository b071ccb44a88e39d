/*
 * Fires one projectile from the caster's position plus its ArrowOffset to the release Position,
 * then waits for the flight time. When the flight is longer than 0.15 s, the wait is cut by 0.1 s,
 * so the step ends slightly before arrival.
 */
using ETModel;

namespace ETHotfix
{
	public class ShootAreaImpact : AImpactEffect
	{
		public override bool OnlyArray => true;

		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			var endPos      = releaseData.Query<Fix3>("Position");
			var startPos    = skillData.Position+skillData.Unit.UnitData.ArrowOffset;
			//发射
			var totalTime = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos, 10 + skillData.BattleField.BattleInfo.DisplayRandom.Next(-2, 3));
			if (totalTime > (Fix64)0.15f)
			{
				totalTime -= 0.1f;
			}

			await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(totalTime));
			return true;
		}
	}
}
