/*
 * Tests a target against one of three value sources, picked in this order. An ability chosen from
 * the popup comes first. Next comes a global attribute named by Key, read either from a skill's
 * attribute group or from the unit's base attributes. Last comes a plain entry in the unit's
 * battle data. IsInt and IsFloat choose between the integer target Value and the float target
 * FloatValue. When neither is set, the global-attribute branch yields false and the battle-data
 * branch only tests whether the key exists.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("拥有属性")]
	public class NPCondFeature : NPBaseCondition
	{
		[CustomLabel("属性名")]
		public string			Key;

		[Popup(new int[] { 0, 10001 }, new string[] { "无", "攻击位置" })]
		[CustomLabel("可选能力")]
		public int				SelectAbility;

		[CustomLabel("子ID")]
		public int				SubKey;

		[CustomLabel("技能ID")]
		public int				SkillId;

		[CustomLabel("是否整型")]
		public bool				IsInt;

		[CustomLabel("是否浮点数")]
		public bool				IsFloat;

		[ConditionalAttribute("GetIsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值整型")]
		public int				Value;

		[ConditionalAttribute("GetIsFloat", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值浮点数")]
		public float			FloatValue;

		public bool GetIsInt
		{
			get { return IsInt; }
		}

		/// <summary>
		/// A selected ability always compares as a float, so the editor shows FloatValue whenever
		/// SelectAbility is nonzero.
		/// </summary>
		public bool GetIsFloat
		{
			get { return IsFloat || SelectAbility > 0; }
		}

		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null || target.UnitData == null)
				return false;
			bool res = false;
			if (SelectAbility > 0)
			{
				Fix64 value;
				// A positive SubKey narrows the ability lookup to that sub-entry.
				if (SubKey > 0)
				{
					value = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility, SubKey);
				}
				else
				{
					value = target.UnitData.Ability.GetAbilityValue((AbilityTag)SelectAbility);
				}
				res = CheckValue(value, Fix64.New(FloatValue));
			}
			else if (GlobalAttrHelper.Instance.ExistKey(Key))
			{
				// Attribute values kept per skill are read only as floats, so an integer request
				// logs an error and fails.
				if (SkillId > 0)
				{
					if (IsInt)
					{
						Log.Error("有技能的属性值判断不能为int");
						res = false;
					}
					else
					{
						AttrConfig attrConfig = AttrConfigCategory.Instance.GetConfig(Key);
						bool isValue = attrConfig?.IsValue ?? false;
						// The skill's attribute group is found by a key built from the Skill data
						// type and SkillId.
						long bigKey = AttrType.BuildKey((int)DataKeyType.Skill, SkillId);
						// Attributes not marked IsValue are scaled by 100 before the comparison: a
						// stored 0.25 becomes 25 and is compared with FloatValue. Any missing link
						// in the lookup chain yields zero.
						Fix64 scale = isValue ? Fix64.one : Fix64.hundred;
						Fix64 fixValue = scale * (target.BattleData?.Groups?.GetGroup(bigKey)?.GetValue(Key) ?? Fix64.zero);
						res = CheckValue(fixValue, (Fix64)FloatValue);
					}
					
					
				}
				else if (IsInt)
				{
					// Attribute types at or above ExtAttrType.Exist are stored under a name
					// prefixed with the enum chosen by SubKey, so the lookup key becomes that enum
					// followed by Key.
					if (AttrType.GetType(Key) >= (int)ExtAttrType.Exist)
					{
						var ent = AttrType.GetEnum((ExtAttrType)SubKey);
						res = CheckValue(target.UnitData.UnitAttr.GetIntBaseValue($"{ent}{Key}"), Value);
					}
					else
					{
						res = CheckValue(target.UnitData.UnitAttr.GetIntBaseValue(Key), Value);
					}
				}
				else if (IsFloat)
				{
					if (AttrType.GetType(Key) >= (int)ExtAttrType.Exist)
					{
						var ent = AttrType.GetEnum((ExtAttrType)SubKey);
						res = CheckValue(target.UnitData.UnitAttr.GetBaseValue($"{ent}{Key}"), Fix64.New(FloatValue));
					}
					else
					{
						res = CheckValue(target.UnitData.UnitAttr.GetBaseValue(Key), Fix64.New(FloatValue));
					}
				}
			}
			else
			{
				// Key is not a global attribute, so it is looked up in the unit's battle data;
				// existence alone is the result unless IsInt or IsFloat asks for a value.
				res = target.UnitData.BattleData.ExistKey(Key);
				if (res)
				{
					if (IsInt)
					{
						res = CheckValue(target.UnitData.BattleData.QueryFix64(Key).int_value, Value);
					}
					else if (IsFloat)
					{
						res = CheckValue(target.UnitData.BattleData.QueryFix64(Key), Fix64.New(FloatValue));
					}
				}
				else if (IsInt)
				{
					res = CheckValue(0, Value);
				}
				else if (IsFloat)
				{
					res = CheckValue(Fix64.zero, Fix64.New(FloatValue));
				}
			}
			return res;
		}
	}
}
