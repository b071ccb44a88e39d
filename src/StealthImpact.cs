/*
 * Puts the target into stealth through its UnitStealthComponent, adding that component first when
 * it is absent, and awaits EnterStealth before reporting success.
 */
using ETModel;

namespace ETHotfix
{
	public class StealthImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var stealth = target.Logic.GetComponent<UnitStealthComponent>();
			if (stealth == null)
			{
				stealth = target.Logic.AddComponent<UnitStealthComponent>();
			}

			await stealth.EnterStealth();
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
