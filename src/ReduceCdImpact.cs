/*
 * Shortens the target's main-skill cooldown by moving its elapsed time forward. The amount is
 * ReleaseDamage percent of CoolTime, plus the caster's ReduceCdRate_I buff value when that value
 * is positive.
 */
using Assets.Scripts.Common.ExtensionTools;
using ETModel;

namespace ETHotfix
{
	public class ReduceCdImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			if (target == null || target.IsDie)
				return true;

			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			var skillDamage = releaseData.QueryFix64("ReleaseDamage");
			var skillComponent = target.SkillComponent;
			if (skillComponent is { ExistMain: true})
			{
				// Example: CoolTime 10 and ReleaseDamage 30 give 3, and a buff value of 0.5 makes
				// it 3.5. The sum is added to PassTime rather than taken off CoolTime.
				var value  = skillComponent.MainSkill.CoolTime * skillDamage / 100;
				//I类减少CD为+，加成为*
				var addValue = skillData.Unit.UnitData.GetBuffValue((int) BuffType.ReduceCdRate_I);
				if (addValue > 0)
				{
					value += addValue;
				}
				skillComponent.MainSkill.ResetTime(skillComponent.MainSkill.PassTime + value);
				if (GlobalConstant.PrintBattleLog)
					target.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]减少CD: {value.Format(4)}", target.IsEnemy);
			}

			await ETTask.CompletedTask;
			return true;
		}
	}
}
