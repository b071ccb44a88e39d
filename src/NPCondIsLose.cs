/*
 * Asks the battle field whether a camp has lost, and passes that answer through CheckValue. The
 * camp is taken from the target, or from the target's enemy side when IsEnemyCamp is set.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否失败")]
	public class NPCondIsLose : NPBaseCondition
	{
		[CustomLabel("敌方阵营")]
		public bool					IsEnemyCamp;

		public override bool IsArray
		{
			get
			{
				return true;
			}
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;

			if (UnAvailable)
				return false;

			// GetBattleCamp receives IsEnemyCamp to choose which of the two sides to test.
			BattleCamp targetCamp = target.GetBattleCamp(IsEnemyCamp);
			bool isLose = battleField.IsCampLose(targetCamp);
			return CheckValue(isLose);
		}
	}
}
