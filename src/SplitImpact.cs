/*
 * Replaces the target with summoned split copies. While the Summon impact runs on the same
 * release, the target's selectability is adjusted, its custom AI is refreshed and its health bar
 * is hidden. Beforehand, the negative of the target's current HP is seeded into UpdateHp, and
 * SummonImpact adds each summon's MaxHp to that key. Afterwards the target's state is restored and
 * it is force-killed. For enemies, the resulting HP total is published with AddNewEnemy.
 */
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 分身，可配置为相对自己，或者绝对BOSS位置 ,已死人的位置不会生成分身
	/// </summary>
	public class SplitImpact : AImpactEffect
	{
		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			if (target == null) //target为空表示没有目标
				return true;
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			
			//计算血量：停止计算血量
			target.AddCanSelect();
			target.RefreshCustomAI(true, 1);
			target.BarComponent?.ShowBar(false);
			long curHp = 0;
			if (target.LifeComponent != null)
			{
				// Example: current HP 300 seeds -300, and two summons with MaxHp 200 raise the
				// total to 100.
				curHp = -target.LifeComponent.CurHp; //先加上总血量，后面再减去剩余血量
			}
			releaseData.AddLong("UpdateHp", curHp);
			
			await SkillDeployerFactory.CreateImpact("Summon").DoArray(skillData.BattleField, releaseID);
			
			// If the battle ended during summoning, the target is left in its paused state and not
			// killed.
			if (!battleField.InBattle)
				return false;
			//恢复
			target.ReleaseCanSelect(-1);
			target.RefreshCustomAI(false, 1);
			
			target.ForceDead(0L, releaseID);
			curHp = releaseData.QueryLong("UpdateHp");
			if (target.IsEnemy)
			{
				battleField.MsgManager.Publish("AddNewEnemy", Convert.ToInt32(curHp),target.Id);
			}
			
			await ETTask.CompletedTask;
			return true;
		}
	}
}
