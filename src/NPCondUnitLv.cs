/*
 * Compares the target's unit level with Value through CheckValue; a missing target fails.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("判断对象等级")]
	public class NPCondUnitLv: NPBaseCondition
	{
		[CustomLabel("比较值")]
		public int				Value;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;
			return CheckValue(target.UnitData.Level, Value);
		}
	}
}
