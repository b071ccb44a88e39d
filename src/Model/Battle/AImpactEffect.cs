/*
 * Base class for skill effects with two entry points: DoTarget runs Execute on one unit, and
 * DoArray runs ExecuteArray on a list of unit ids. The default ExecuteArray resolves each id and
 * calls Execute in order, stopping at the first false so that later targets are skipped.
 * ExecuteArrayWithCastle is a helper for subclasses that also hits each target's castle once. By
 * default Execute does nothing and reports success.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能效果：对一组目标（ExecuteArray，默认逐个执行）或一个目标（Execute）生效；返回 false 时后面的效果不再执行
    /// </summary>
    public abstract class AImpactEffect
    {
        /// <summary>
        /// 只对整组目标生效
        /// </summary>
        public virtual bool OnlyArray => false;

        /// <summary>
        /// 执行后以释放数据中的 SkillTargets 为新目标
        /// </summary>
        public virtual bool ResetTargets => false;

        public async ETTask<bool> DoTarget(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            return await this.Execute(battleField, releaseID, target);
        }

        public async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets = null)
        {
            return await this.ExecuteArray(battleField, releaseID, targets);
        }

        protected virtual async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            // Units are looked up with includeDie true, so dead units still reach Execute. A
            // missing or disposed id reaches Execute as a null target.
            for (int i = 0; i < targets.Length; i++)
            {
                if (!await this.Execute(battleField, releaseID, battleField.GetUnit(targets[i], true)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 只作用于整组的效果对单个目标无操作
        /// </summary>
        protected virtual async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            await ETTask.CompletedTask;
            return true;
        }

        /// <summary>
        /// 对目标以及目标所属的城堡（城堡护盾）执行
        /// </summary>
        protected async ETTask<bool> ExecuteArrayWithCastle(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            if (targets == null)
            {
                return true;
            }
            List<SubUnit> units = new List<SubUnit>();
            for (int i = 0; i < targets.Length; i++)
            {
                // Unlike ExecuteArray, this lookup excludes dead units, and ids with no unit are
                // skipped instead of being passed on as null.
                SubUnit target = battleField.GetUnit(targets[i]);
                if (target == null)
                {
                    continue;
                }
                units.Add(target);
                SubUnit castle = target.IsCastleTarget ? target.Castle : null;
                // Contains stops a castle shared by several targets from being hit twice, e.g.
                // targets A and B that share castle C give the list A, C, B.
                if (castle != null && !units.Contains(castle))
                {
                    units.Add(castle);
                }
            }
            foreach (SubUnit unit in units)
            {
                if (!await this.Execute(battleField, releaseID, unit))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
