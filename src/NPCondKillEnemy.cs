/*
 * Reports whether a kill happened, using flags kept in the root tree's data. With IsTargets it
 * narrows this to kills among the locked targets. The raw result is returned without CheckValue,
 * and the operator option is hidden in the editor.
 */
using ETModel;
using NPBehave;
using System;
namespace ETHotfix
{
	[Serializable]
	[NodeMenuLabel("击杀敌人")]
	public class NPCondKillEnemy : NPBaseCondition
	{
		[CustomLabel("击杀锁定敌人")]
		public bool				IsTargets;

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

		public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, ETModel.LongArray targets)
		{
			ETRuntimeTree runtimeTree = OwnerRuntimeTree as ETRuntimeTree;
			bool killTarget = runtimeTree.Root.DData.QueryBoolean("KillTarget", false);
			// With IsTargets off, the root's KillTarget flag is the whole answer.
			if (killTarget && IsTargets)
			{
				killTarget = false;
				// Without a KillTargets list nothing counts as killed, since killTarget was
				// already cleared.
				var killTargets = runtimeTree.Root.DData.Query < ETModel.LongArray >("KillTargets");
				if (killTargets != null)
				{
					// When this tree works on a single impact target, only that unit's id is
					// matched; otherwise any one of the passed targets is enough.
					bool isTarget = runtimeTree.DData.QueryBoolean("ImpactTarget");
					if (isTarget)
					{
						long target = runtimeTree.DData.QueryLong("Target");
						killTarget = killTargets.Contains(target);
					}
					else
					{
						for (int i = 0; i < targets.Length; i++)
						{
							if (killTargets.Contains(targets[i]))
							{
								killTarget = true;
								break;
							}
						}
					}
				}

			}
			return killTarget;
		}
	}
}
