/*
 * Compares how many times the current skill release has executed with Value. It can also advance
 * that count, so the check doubles as a counter kept in the release data.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("执行次数")]
	public class NPCondExecuteCount : NPBaseCondition
	{
		[CustomLabel("次数")]
		public int					Value;

		[CustomLabel("是否设置计数")]
		public bool					isSetCount;

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			// A missing or dead target passes here, unlike most conditions, which fail in that
			// case.
			if (target == null || target.IsDie)
				return true;

			if (UnAvailable)
				return false;

			var skillData = battleField.SkillRelease.Get(releaseID).Query<SkillData>("SkillData");
			DData releaseData = skillData.GetReleaseData(false);
			int executeCount = releaseData.QueryInt(SkillDefine.ExecuteCountKey, 0);
			bool res = CheckValue(executeCount, Value);
			// With isSetCount on, each failed check adds one to the stored count: a count of 1
			// that fails becomes 2 for the next evaluation. A passing check leaves it unchanged.
			if (isSetCount && !res)
			{
				releaseData.SetInt(SkillDefine.ExecuteCountKey, executeCount + 1);
			}
			return res;
		}
	}
}
