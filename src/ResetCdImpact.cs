/*
 * Sets the elapsed cooldown time of the target's main skill. In the default branch it becomes
 * OtherValue percent of CoolTime. In the ResetCd_HeroBack branch, which only applies to heroes,
 * the elapsed time is moved back by that percentage. That branch can also cap how many times one
 * main release may do this.
 */
using Assets.Scripts.Common.ExtensionTools;
using ETModel;

namespace ETHotfix
{
	public class ResetCdImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			if (target == null || target.IsDie)
				return true;

			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			var skillComponent = target.SkillComponent;
			if (skillComponent is { ExistMain: true})
			{
				Fix64 value;
				if (skillData.Config.SkillSubType == SkillSubType.ResetCd_HeroBack)
				{
					if (!target.RefData.IsHero)
						return true;
					// An Upper of 0 also skips the cap, because only positive values are checked.
					// The counter is stored on the main release (MainIID), so every sub-release of
					// it shares one count.
					Fix64 upper = skillData.GetOtherValue("Upper"); //负数表示无限次
					int intUpper = upper.int_value;
					int count = 0;
					if (intUpper > 0)
					{
						long skillIID = releaseData.QueryLong("MainIID");
						if (battleField.UnAvailableSkill(skillIID))
							return true;
						var skillRelease = battleField.SkillRelease.Get(skillIID);
						count = skillRelease.QueryInt("Upper");
						// Example: Upper 2 lets the first two calls through, with the count
						// becoming 1 and then 2. The third call returns without changing anything.
						if (count >= intUpper)
							return true;
						skillRelease.SetInt("Upper", ++count);
					}
					//英雄大招回退
					var mainCd = skillComponent.MainSkill.CoolTime;
					value      = mainCd * skillData.OtherValue / 100;
					if (GlobalConstant.PrintBattleLog)
						target.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}] 英雄CD倒退{value}|{mainCd}秒: {skillData.OtherValue.Format(4)}%  [上限：{count}|{intUpper}]", target.IsEnemy);
					// Example: CoolTime 10, PassTime 7 and OtherValue 30 give 7 - 3 = 4. A
					// PassTime above CoolTime is first clamped to CoolTime.
					value      = Fix64.Min(mainCd, skillComponent.MainSkill.PassTime) - value;
				}
				else
				{
					// Example: CoolTime 10 and OtherValue 30 set the elapsed time to 3, whatever
					// the previous progress was.
					value = skillComponent.MainSkill.CoolTime * skillData.OtherValue / 100;
					if (GlobalConstant.PrintBattleLog)
						target.BattleField.BattleInfo.AddLog($"[{SingleComponent<UnitHelper>.Instance.GetUnitFullName(target.UnitId)}]重置CD: {skillData.OtherValue.Format(4)}%", target.IsEnemy);
				}

				skillComponent.MainSkill.ResetTime(value);
			}

			await ETTask.CompletedTask;
			return true;
		}
	}
}
