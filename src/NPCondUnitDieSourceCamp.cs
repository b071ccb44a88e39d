/*
 * For a dead target, checks whether the unit that killed it is in the same real camp as the
 * skill's own unit, through CheckValue. A living or missing target, a missing source unit, or a
 * zero or unresolved killer id fails.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("单位死亡来源是否同阵营")]
	public class NPCondUnitDieSourceCamp : NPBaseCondition
	{
		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if(target == null || !target.IsDie)
				return false;

			SubUnit sourceUnit= battleField.SkillRelease.Get(releaseID).Query<SkillData>("SkillData").Unit;
			if (sourceUnit == null)
				return false;

			// The killer's id is read from the target's battle data under "DieSourceId".
			long sourceId = target.BattleData.QueryLong("DieSourceId");
			if (sourceId!=0)
			{
				var attacker = target.BattleField.GetUnit(sourceId);
				if (attacker != null)
				{
					return CheckValue(attacker.RealCamp == sourceUnit.RealCamp);
				}
			}

			return false;
		}
	}
}
