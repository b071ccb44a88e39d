/*
 * Passes only when the target's job equals the job picked in the editor. The popup options come
 * from BehaviourHelper's job list.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("职业筛选")]
	public class NPCondJobBuff : NPBaseCondition
	{
		[Popup("GetUnitJobTypes", true)]
		[CustomLabel("职业")]
		public int					UnitJob;

		public PopupValues<int> GetUnitJobTypes
		{
			get { return BehaviourHelper.s_UnitJobType; }
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;
			// This uses plain equality and not CheckValue, so no comparison operator applies.
			return (int)target.UnitData.UnitJob == UnitJob;
		}
	}
}
