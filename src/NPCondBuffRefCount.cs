/*
 * Compares how many layers a target unit has of one buff with Value, through CheckValue; a missing
 * target or buff component fails the check outright.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("Buff层数")]
	public class NPCondBuffRefCount : NPBaseCondition
	{
		[CustomLabel("Buff唯一ID")]
		public long				    BuffID;

		[CustomLabel("层数")]
		public int				    Value;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.BuffComponent == null)
				return false;

			BuffData buffData = target.BuffComponent.GetBuff(BuffID);
			// If the target doesn't carry the buff, it counts as zero layers, so the comparison
			// still runs.
			int refCount = buffData?.RefCounter.RefCount ?? 0;
			return CheckValue(refCount, Value);
		}
	}
}
