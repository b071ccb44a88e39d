/*
 * Passes only when the target's race equals the race picked in the editor. The popup options come
 * from BehaviourHelper's race list.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("种族筛选")]
	public class NPCondRaceBuff : NPBaseCondition
	{
		[Popup("GetUnitRaceTypes", true)]
		[CustomLabel("种族")]
		public int					UnitRace;

		public PopupValues<int> GetUnitRaceTypes
		{
			get { return BehaviourHelper.s_UnitRaceType; }
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;
			// This uses plain equality and not CheckValue, so no comparison operator applies.
			return (int)target.UnitData.Race == UnitRace;
		}
	}
}
