using ETModel;

namespace ETHotfix
{
	public class StealthImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var comp = target.Logic.GetComponent<UnitStealthComponent>();
			if (comp == null)
			{
				comp = target.Logic.AddComponent<UnitStealthComponent>();
			}

			await comp.EnterStealth();
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
