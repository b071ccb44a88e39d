/*
 * Reads a flag from the main release data of the current skill release and compares it with Value.
 * For the "InReleaseId" key, the flag is whether the stored release id equals this release. An
 * empty Key, an unavailable node or missing release data fails.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("技能主属性")]
	public class NPCondMainValue : NPBaseCondition
	{
		[Popup(new string[] { "", "InReleaseId" }, new string[] { "无", "正在执行本技能" })]
		[CustomLabel("属性")]
		public string			Key;

		[ConditionalAttribute("IsBool", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public bool				Value;

		[ConditionalAttribute("IsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public int				IntValue;


		public bool IsBool
		{
			get { return !IsInt; }
		}

		public bool IsInt
		{
			get { return false; }
		}

		public override bool IsArray
		{
			get
			{
				return true;
			}
		}

		public override async ETModel.ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, ETModel.LongArray targets)
		{
			if (string.IsNullOrEmpty(Key))
				return false;

			if (UnAvailable)
				return false;
			var skillData = battleField.SkillRelease.Get(releaseID).Query<SkillData>("SkillData");
			// Release data comes from the release's SkillData, using the non-main variant of
			// GetReleaseData.
			DData mainData = skillData.GetReleaseData(false);
			if (mainData == null)
				return false;

			bool res = false;
			if (IsBool)
			{
				bool value = false;
				// "InReleaseId" holds a release id, not a boolean, so the flag is whether that id
				// matches the release being evaluated.
				if (Key == "InReleaseId")
				{
					value = mainData.QueryLong(Key) == releaseID;
				}
				else
				{
					value = mainData.QueryBoolean(Key);
				}
				res = CheckValue(value, Value);
			}
			else if (IsInt)
			{
				res = CheckValue(mainData.QueryInt(Key), IntValue);
			}

			return res;
		}
	}
}
