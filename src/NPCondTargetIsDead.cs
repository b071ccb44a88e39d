/*
 * Reports whether the target is dead through CheckValue; a missing target counts as dead.
 */
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("目标死亡")]
	public class NPCondTargetIsDead : NPBaseCondition
	{
		public override async ETModel.ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			bool isDead = target == null || target.IsDie;
			return CheckValue(isDead);
        }
    }
}
