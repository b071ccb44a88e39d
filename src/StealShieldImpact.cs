/*
 * Gives the caster a shield worth OtherValue percent of the target's remaining shield, and skips
 * targets that have none. The batch step is delegated to ExecuteArrayWithCastle.
 */
using ETModel;

namespace ETHotfix
{
	public class StealShieldImpact:AImpactEffect
	{
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			return await ExecuteArrayWithCastle(battleField, releaseID, targets);
		}
		
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var skillData   = battleField.SkillRelease.Get(releaseID).Query<SkillData>("SkillData");
			//对目标蹭盾
			var remainShield = target.UnitData.Shield.TotalRemainShield;
			if (remainShield > 0)
			{
				// The Shield buff from BuffHelper gets a new ID from IDGenerater and a value
				// before being added to the caster. For example, 400 remaining shield at
				// OtherValue 25 gives 100.
				var shield = SingleComponent<BuffHelper>.Instance.Shield;
				shield.Id = battleField.IDGenerater.Get();
				shield.Value = remainShield * skillData.OtherValue / 100;
				SingleComponent<BuffHelper>.Instance.AddBuff(shield, skillData.Unit, skillData.Unit);
			}
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
