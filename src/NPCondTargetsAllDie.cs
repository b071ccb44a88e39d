/*
 * Counts how many targets are alive and compares that number with Value through CheckValue. A tree
 * working on a single impact target counts only that unit.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("目标存活数量")]
	public class NPCondTargetsAllDie : NPBaseCondition
	{
		[CustomLabel("目标值")]
		public int				Value;

		public override bool IsArray
		{
			get
			{
				return true;
			}
		}

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, ETModel.LongArray targets)
		{
			int aliveCount = 0;
			ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			// The ImpactTarget flag in this tree's data switches from the passed list to the
			// single "Target" id.
			bool isTarget = runtimeTree.DData.QueryBoolean("ImpactTarget");
			if (isTarget)
			{
				long target = runtimeTree.DData.QueryLong("Target");
				var unit = battleField.GetUnit(target);
				if (unit != null && !unit.IsDie)
				{
					aliveCount++;
				}
			}
			else
			{
				// A null target list counts as zero alive.
				if (targets != null)
				{
					for (int i = 0; i < targets.Count; i++)
					{
						var unit = battleField.GetUnit(targets[i]);
						// An id with no unit in the battle field is counted as not alive.
						if (unit != null && !unit.IsDie)
						{
							aliveCount++;
						}
					}
				}
			}

			return CheckValue(aliveCount, Value);
		}
	}
}
