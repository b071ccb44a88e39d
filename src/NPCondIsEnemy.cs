/*
 * Compares the camp of the tree's own unit with the target's camp through CheckValue, using both
 * camps as integers. A missing target fails.
 */
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否己方阵营")]
	public class NPCondIsEnemy : NPBaseCondition
	{
		public override async ETModel.ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;
			else
			{
				BattleCamp selfCamp = RuntimeTree.SubUnit.BattleCamp;
				BattleCamp targetCamp = target.BattleCamp;
				return CheckValue((int)selfCamp, (int)targetCamp);
			}
		}
	}
}
