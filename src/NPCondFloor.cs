/*
 * Compares a living target's floor with Value through CheckValue. IsReal picks the real floor from
 * the battle unit data instead of the unit data's floor.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("单位层数")]
	public class NPCondFloor : NPBaseCondition
	{
		[CustomLabel("是否实际层数")]
		public bool				IsReal;

		[CustomLabel("比较值")]
		public int				Value;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.IsDie)
				return false;
			int floor = IsReal ? target.BattleUnitData.RealFloor : target.UnitData.Floor;
			return CheckValue(floor, Value);
		}
	}
}
