/*
 * Fires a targeted or positional projectile and then holds the release until it lands. With no
 * targets, ExecuteArray runs the single-target path with a null target. Execute shoots, waits
 * until 0.2 s before arrival, stores the landing point as Position and sets MoveDown. It then
 * waits the remaining 0.2 s, optionally runs the ShakeCamera impact, and finally waits MagicTime.
 * After each of the first two waits, it returns false if the skill is no longer available.
 */
using ETModel;

namespace ETHotfix
{
	//发射目标技能，目前支持 钩子、流星锤(返回)、齐刷刷锤子(不锁定，重复攻击)
	public class ShootTargetImpact : AImpactEffect
	{
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			//流星锤、齐刷刷锤子不用目标
			if (targets == null || targets.Length == 0)
			{
				if (battleField.UnAvailableSkill(releaseID))
					return false;
				return await DoTarget(battleField, releaseID, null);
			}
			return await base.ExecuteArray(battleField, releaseID, targets);
		}

		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData = releaseData.Query<SkillData>("SkillData");
			
			//发射
			Fix3 endPos;
			Fix64 shootTime;
			// ShootTarget_Pos aims from GetShootStart at the release Position. Other subtypes
			// shoot at the target and receive the end point back through endPos.
			if (skillData.Config.SkillSubType == SkillSubType.ShootTarget_Pos)
			{
				var startPos = SingleComponent<SkillHelper>.Instance.GetShootStart(releaseData);
				endPos    = releaseData.Query<Fix3>("Position");
				shootTime = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, startPos, endPos, 0);
			}
			else
			{
				shootTime = SingleComponent<SkillHelper>.Instance.Shoot(releaseData, target, out endPos);
			}
			var preTime = (Fix64)0.2f;
			// Example: a 1.0 s flight waits 0.8 s here and the remaining 0.2 s further down.
			await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(shootTime - preTime));
			
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			// These are written 0.2 s before impact, so the landing point and MoveDown are set
			// before the final wait ends.
			releaseData.Set("Position", endPos);
			releaseData.SetBoolean("MoveDown",true);
			
			await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(preTime));
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			if (skillData.Other.QueryBoolean("ShakeCamera"))
			{
				await SkillDeployerFactory.CreateImpact("ShakeCamera").DoArray(skillData.BattleField, releaseID);
			}

			//挂与砸等待
			Fix64 wait = skillData.Config.MagicTime;
			// MagicTime of zero or less skips this last wait.
			if (wait > Fix64.zero)
			{
				await skillData.BattleField.FrameTimer.WaitAsync(FixHelper.MilliSec(wait));
			}
			
			return true;
		}
	}
}
