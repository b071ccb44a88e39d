/*
 * Checks what the skill's release data has recorded about the target, in one of two ways. With
 * IsNum it compares a per-unit record count with Num. Otherwise it tests whether the unit is in
 * the recorded set. IsMain picks which release data is consulted, and an unavailable node fails.
 */
using ETModel;
using NPBehave;
using System;
using System.Collections.Generic;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("是否记录单位")]
	public class NPCondRecordTarget : NPBaseCondition
	{
		[CustomLabel("是否主技能记录")]
		public bool					IsMain;

		[CustomLabel("是否次数")]
		public bool					IsNum;

		[ConditionalAttribute("IsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("次数")]
		public int					Num;

		public bool IsInt
		{
			get { return IsNum; }
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (UnAvailable)
				return false;
			if (IsNum)
			{
				// The count mode needs both release data and a target; if either is missing it
				// fails without reaching CheckValue.
				DData releaseData = RuntimeTree.GetReleaseData(IsMain);
				if (releaseData != null && target != null)
				{
					// Counts are stored per unit under "R_" followed by the target's Id2Key; an
					// absent entry reads as whatever QueryInt returns by default.
					string recordKey = "R_" + target.Id2Key;
					int recordCount = releaseData.QueryInt(recordKey);
					return CheckValue(recordCount, Num);
				}
				else
				{
					return false;
				}
			}
			else
			{
				bool recordHas = false;
				if (target != null)
				{
					DData releaseData = RuntimeTree.GetReleaseData(IsMain);
					if (releaseData != null)
					{
						// Set mode looks the unit up by Id in the "RecordUnits" set, whereas count
						// mode uses Id2Key; a missing set means not recorded.
						HashSet<long> recordUnits = releaseData.Query<HashSet<long>>("RecordUnits");
						recordHas = recordUnits != null && recordUnits.Contains(target.Id);
					}
				}

				return CheckValue(recordHas);
			}
		}
	}
}
