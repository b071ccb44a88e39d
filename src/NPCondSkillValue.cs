/*
 * Compares a chosen skill release value with the target value of the matching type. Key decides
 * the type. The attack index and execute count are integers, the buff id to remove is a long, and
 * the release time is a float; every other key is a boolean. The release time is treated as
 * elapsed time instead of a stored number.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("技能属性")]
	public class NPCondSkillValue : NPBaseCondition
	{
		[Popup(new string[] { "", SkillDefine.IsAdd, SkillDefine.RemoveShieldBuffId, SkillDefine.AtkIndexKey, SkillDefine.FlagKey,
			SkillDefine.IsInterruptKey, SkillDefine.ExecuteCountKey, SkillDefine.ReleaseTimeKey, SkillDefine.IsCritKey }, 
			new string[] { "无", "是否移除Buff", "移除Buff唯一Id", "攻击（射击）次数", "标记位", "蓄力被打断", "技能执行次数", "释放时间", "技能是否暴击" })]
		[CustomLabel("属性")]
		public string			Key;

		[ConditionalAttribute("IsBool", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public bool				Value;

		[ConditionalAttribute("IsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public int				IntValue;

		[ConditionalAttribute("IsFloat", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public float			FloatValue;

		[ConditionalAttribute("IsLong", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public long				LongValue;

		/// <summary>
		/// Boolean is the fallback for any key not claimed by the integer, long or float
		/// properties, including an empty one.
		/// </summary>
		public bool IsBool
		{
			get { return !IsInt && !IsLong && !IsFloat; }
		}

		public bool IsInt
		{
			get { return Key == SkillDefine.AtkIndexKey || Key == SkillDefine.ExecuteCountKey; }
		}

		public bool IsFloat
		{
			get { return Key == SkillDefine.ReleaseTimeKey; }
		}

		public bool IsLong
		{
			get { return Key == SkillDefine.RemoveShieldBuffId; }
		}

		protected override bool GetShowSelf
		{
			get
			{
				return false;
			}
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

			var releaseData = battleField.SkillRelease.Get(releaseID);
			// The release time is not kept on the release entry itself, so it is read from that
			// release's SkillData release data; every other key is read directly from the release
			// entry.
			if (Key == SkillDefine.ReleaseTimeKey)
			{
				releaseData = releaseData.Query<SkillData>("SkillData").GetReleaseData(false);
			}
			if (releaseData == null)
				return false;

			bool res = false;
			if (IsBool)
			{
				bool value = false;
				switch (Key)
				{
					default:
						value = releaseData.QueryBoolean(Key);
						break;
				}
				res = CheckValue(value, Value);
			}
			else if (IsInt)
			{
				res = CheckValue(releaseData.QueryInt(Key), IntValue);
			}
			else if (IsLong)
			{
				res = CheckLongValue(releaseData.QueryLong(Key), LongValue);
			}
			else
			{
				Fix64 value = releaseData.QueryFix64(Key);
				Fix64 target = (Fix64)FloatValue;
				// For the release time, the check compares now minus FloatValue against the stored
				// time, in that order. With FixedTime 10, FloatValue 3 and release time 6,
				// CheckValue receives 7 then 6.
				if (Key == SkillDefine.ReleaseTimeKey)
				{
					target = battleField.FrameTimer.FixedTime - target;
					//相对时间结束判定要大于或等于,尝试大于为取反
					Fix64 tmp = target;
					target = value;
					value = tmp;
				}
				res = CheckValue(value, target);
			}

			return res;
		}
	}
}
