/*
 * A node that turns custom AI on or off for a living target, using the IsCustom flag.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("6_数据/单位自定义状态")]
    public class NPUnitCustom : NPImpactData
    {
        [CustomLabel("是否自定义AI")]
        public bool IsCustom = true;

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if (target == null || target.IsDie)
            {
                return true;
            }
            // A missing or dead target is skipped and the node still succeeds.
            target.RefreshCustomAI(IsCustom);
            return true;
        }
    }
}
