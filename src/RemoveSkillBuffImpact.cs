/*
 * Removes from the target the buffs of another of the caster's skills, chosen by using
 * Config.OtherValue as a skill ID. Nothing happens if the caster is missing, dead or has no skill
 * component, or if the caster lacks that skill.
 */
using System;
using ETModel;

namespace ETHotfix
{
	//移除技能产生的相关Buff
	public class RemoveSkillBuffImpact:AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			if (target == null || target.IsDie)
				return true;

			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			
			var unit = skillData.Unit;
			if (unit == null || unit.IsDie || unit.SkillComponent == null)
				return true;

			//找到技能
			var targetSkill = unit.SkillComponent.GetSkillData(skillData.Config.OtherValue.int_value);
			if (targetSkill != null)
			{
				// Passes the looked-up skill rather than the releasing skill, so the buffs
				// affected are the ones that other skill grants.
				SingleComponent<SkillHelper>.Instance.AddBuff(targetSkill, target, false, 0, false, true);
				if (GlobalConstant.PrintBattleLog)
					target.BattleField.BattleInfo.AddLog($"{SingleComponent<UnitHelper>.Instance.GetUnitFullName(unit.UnitData.UnitId)} 技能[{targetSkill.SkillID}]相关Buff已移除", unit.IsEnemy);
			}
			await ETTask.CompletedTask;
			return true;
		}
	}
}
