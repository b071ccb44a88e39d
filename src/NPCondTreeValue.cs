/*
 * Compares a value stored in behaviour-tree data with the editor target. The data is taken from
 * this tree, its main data, or the root tree. Three keys read as booleans: the traverse-done flag,
 * child waiting, and the skill-guard flag. The rest read as integers, with target counts computed
 * instead of looked up.
 */
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("行为树属性")]
	public class NPCondTreeValue : NPBaseCondition
	{
		[Popup(new string[] { "", "TargetsCount", BattleConst.CacheTargetsCount, BattleConst.TraverseCountDone, BattleConst.TraverseTaskCount, BattleConst.LoopCount, BattleConst.ExtLoopCount, BattleConst.ChildWaitCount, BattleConst.TreeValue, BattleConst.IsSkillGuard, BattleConst.OverCure },
			new string[] { "无", "目标数量", "缓存目标数量", "遍历完成", "不存在异步遍历任务", "循环次数", "额外循环次数", "完成子树", "计数器", "以英灵为目标", "溢出治疗量" })]
		[CustomLabel("属性")]
		public string			Key;

		[ConditionalAttribute("IsBool", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public bool				Value;

		[ConditionalAttribute("IsInt", BoolTest.ShowIfTrue)]
		[CustomLabel("目标值")]
		public int				IntValue;

		[CustomLabel("是否父节点树")]
		public bool				IsMain;

		[CustomLabel("是否根节点树")]
		public bool				IsRoot;

		public bool IsBool
		{
			get { return Key == BattleConst.TraverseCountDone || Key == BattleConst.ChildWaitCount || Key == BattleConst.IsSkillGuard; }
		}

		public bool IsInt
		{
			get { return !IsBool; }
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

			ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			ETModel.DData runtimeData = runtimeTree.DData;
			// IsMain takes precedence over IsRoot when both are set; with neither, the tree's own
			// data is used.
			if (IsMain)
			{
				runtimeData = runtimeTree.MainData;
			}
			else if (IsRoot)
			{
				runtimeData = runtimeTree.Root.DData;
			}
			if (runtimeData == null)
				return false;

			bool res = false;
			if (IsBool)
			{
				bool value;
				// Child waiting counts as true only when no child is still pending, meaning the
				// stored count is 0.
				if (Key == BattleConst.ChildWaitCount)
				{
					value = runtimeData.QueryInt(Key) == 0;
				}
				else
				{
					value = runtimeData.QueryBoolean(Key);
				}
				res = CheckValue(value, Value);
			}
			else if (IsInt)
			{
				int value;
				switch (Key)
				{
					case "TargetsCount":
						// The live target count comes from the tree itself, whichever data source
						// was selected.
						value = runtimeTree.GetTargetsNum();
						break;
					case BattleConst.CacheTargetsCount:
						// Cached targets are counted from the "CacheTargets" array in the selected
						// data, with zero when it is absent.
						value = runtimeData.Query<ETModel.LongArray>("CacheTargets")?.Count ?? 0;
						break;
					default:
						value = runtimeData.QueryInt(Key);
						break;
				}
				res = CheckValue(value, IntValue);
			}

			return res;
		}
	}
}
