/*
 * Base for behaviour-tree condition nodes that compare a value with a target value using an
 * editor-chosen Operator string, plus one concrete node that checks the target's attack count. The
 * editor attributes show IsSelf and Operator only while the GetShow properties are true, and
 * OnInit copies IsSelf into IsSelfTarget. SetResult always forwards isStop as false, whatever the
 * caller passes.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
	/// <summary>
	/// 判断条件基类
	/// </summary>
	[Serializable]
	public abstract class NPBaseCondition : NPImpactData
	{
		//为了兼容旧版本,执行成功有的是Failed，有的是Succeeded,为了支持节点反向操作。
		protected override NPBehave.Action.Result SetResult(NPBehave.Action.Result result, bool isStop = true)
		{
			return base.SetResult(result, false);
		}
		
		protected override void OnInit()
		{
			IsSelfTarget = IsSelf;
		}
		
		[ConditionalAttribute("GetShowSelf", BoolTest.ShowIfTrue)]
		[CustomLabel("以释放者为目标")]
		public bool IsSelf;

		[ConditionalAttribute("GetShowOpt", BoolTest.ShowIfTrue)]
		[PopupAttribute("GetConditionOpTypes")]
		[CustomLabel("比较")]
		public string Operator = "Equal";
		public PopupValues<string> GetConditionOpTypes => BehaviourHelper.ConditionOpTypes;

		protected virtual bool GetShowSelf => true;
		protected virtual bool GetShowOpt => true;

		#region CheckValue

		/// <summary>
		/// Integer comparison. EveryN needs both values positive: value 6 with targetValue 3
		/// passes, and 7 fails. EveryNNext uses targetValue + 1 as the period, so targetValue 2
		/// passes at 3, 6 and 9.
		/// </summary>
		protected virtual bool CheckValue(int value, int targetValue)
		{
			switch (Operator)
			{
				case "Equal": //等于
					return value == targetValue;
				case "NoEqual": //!=
					return value != targetValue;
				case "Greater": //>
					return value > targetValue;
				case "Smaller": //<
					return value < targetValue;
				case "GreaterEqual": // >=
					return value >= targetValue;
				case "SmallerEqual": // <=
					return value <= targetValue;
				case "EveryN":// 每 N 次 命中
					return value > 0 && targetValue > 0 && value % targetValue == 0;
				case "EveryNNext":// 每 第 N+1 次 命中
					return value > 0 && value % (targetValue + 1) == 0;
			}
			return false;
		}
		
		/// <summary>
		/// Applies the same operator rules as the int overload, for long values.
		/// </summary>
		protected virtual bool CheckLongValue(long value, long targetValue)
		{
			switch (Operator)
			{
				case "Equal": //等于
					return value == targetValue;
				case "NoEqual": //!=
					return value != targetValue;
				case "Greater": //>
					return value > targetValue;
				case "Smaller": //<
					return value < targetValue;
				case "GreaterEqual": // >=
					return value >= targetValue;
				case "SmallerEqual": // <=
					return value <= targetValue;
				case "EveryN":// 每 N 次 命中
					return value > 0 && targetValue > 0 && value % targetValue == 0;
				case "EveryNNext":// 每 第 N+1 次 命中
					return value > 0 && value % (targetValue + 1) == 0;
			}
			return false;
		}
		
		/// <summary>
		/// Fix64 comparisons treat GlobalConstant.Fix64TOLERANCE as a dead band. Equal means within
		/// the tolerance, Greater means above by more than it, and GreaterEqual also accepts values
		/// up to the tolerance below. A difference exactly equal to the tolerance makes both Equal
		/// and NoEqual false. EveryN and EveryNNext use exact modulo without the tolerance.
		/// </summary>
		protected virtual bool CheckValue(Fix64 value, Fix64 targetValue)
		{
			switch (Operator)
			{
				case "Equal": //等于
					return Fix64.Abs(value - targetValue) < GlobalConstant.Fix64TOLERANCE;
				case "NoEqual": //!=
					return Fix64.Abs(value - targetValue) > GlobalConstant.Fix64TOLERANCE;
				case "Greater": //>
					return value-targetValue > GlobalConstant.Fix64TOLERANCE;
				case "Smaller": //<
					return value-targetValue < -GlobalConstant.Fix64TOLERANCE;
				case "GreaterEqual": // >=
					return value-targetValue >= -GlobalConstant.Fix64TOLERANCE;
				case "SmallerEqual": // <=
					return value-targetValue <= GlobalConstant.Fix64TOLERANCE;
				case "EveryN":// 每 N 次 命中
					return value > 0 && targetValue > 0 && value % targetValue == 0;
				case "EveryNNext":// 每 第 N+1 次 命中
					return value > 0 && value % (targetValue + 1) == 0;
			}
			return false;
		}

		/// <summary>
		/// Compares the flag with true, so Equal tests the flag and NoEqual tests its negation.
		/// </summary>
		protected bool CheckValue(bool value) => CheckValue(value, true);

		/// <summary>
		/// Only Equal and NoEqual apply to booleans. Ordering and EveryN operators return false.
		/// </summary>
		protected virtual bool CheckValue(bool value, bool targetValue)
		{
			switch (Operator)
			{
				case "Equal": //等于
					return value == targetValue;
				case "NoEqual": //!=
					return value != targetValue;
			}
			return false;
		}
		#endregion
	}
	
	[Serializable]
	[NodeMenuLabel("攻击次数")]
	public class NPCondAtkCount : NPBaseCondition
	{
		[CustomLabel("次数")] 
		public int Value;

		/// <summary>
		/// Returns false when there is no target. Otherwise it compares AtkNums with Value using
		/// the chosen operator; for example, EveryN with Value 3 succeeds on the 3rd and 6th
		/// attacks.
		/// </summary>
		public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null)
				return false;
			return CheckValue(target.UnitData.BattleData.AtkNums, Value);
		}
	}
}
