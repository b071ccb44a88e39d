/*
 * Compares the column of a living target with Value through CheckValue; a missing or dead target
 * fails the check.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("单位列数")]
	public class NPCondColumn : NPBaseCondition
	{
		[CustomLabel("比较值")]
		public int				Value;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.IsDie)
				return false;
			// Only guard units report their real column; every other unit counts as column 0.
			int column = target.IsGuard ? target.UnitData.Column : 0;
			return CheckValue(column, Value);
		}
	}
}
