/*
 * Works as a loop guard: each evaluation counts up and passes while the count is below Count plus
 * the tree's ExtLoopCount. The counter is cleared when the node stops. In async mode it also keeps
 * the tree's traverse task count in step.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("循环次数")]
	public class NPCondLoopCount : NPBaseCondition
	{
		[CustomLabel("次数")]
		public int				Count;

		[CustomLabel("是否异步")]
		public bool				IsAsync;

		/// <summary>
		/// Number of evaluations since the node last stopped; reset to 0 in OnStop.
		/// </summary>
		private int				m_Count;

		protected override bool GetShowSelf
		{
			get
			{
				return false;
			}
		}

		protected override bool GetShowOpt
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

		protected override void OnStop()
		{
			base.OnStop();
			m_Count = 0;
		}

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, ETModel.LongArray targets)
		{
			DData dData = RuntimeTree.DData;
			//异步循环第一次缓存异步遍历任务数
			if (IsAsync && m_Count == 0)
			{
				dData.AddInt(BattleConst.TraverseTaskCount, 1);
			}
			
			int loopCount = Count + dData.QueryInt(BattleConst.ExtLoopCount);
			// With Count 2 and ExtLoopCount 1, the first three calls pass (0, 1 and 2 are below 3)
			// and the fourth fails. LoopCount is stored as 1, 2, 3, then 4.
			bool res = m_Count++ < loopCount;
			dData.SetInt(BattleConst.LoopCount, m_Count);
			// The async task registered on the first pass is released once the loop ends.
			if (IsAsync && !res)
			{
				RuntimeTree.DData.AddInt(BattleConst.TraverseTaskCount, -1);
			}
			return res;
		}
	}
}
