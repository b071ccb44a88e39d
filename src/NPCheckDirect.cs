/*
 * Turns one unit to face another by setting its horizontal flip from their x positions. DoArray
 * chooses the single target and Execute does the turning.
 */
using System;

using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/校正方向")]
    public class NPCheckDirect : NPImpactData
    {
        [CustomLabel("是否反向")]
        public bool IsReverse;

        /// <summary>
        /// The blackboard "Target" id is used when the node is not in array mode and "ImpactTarget"
        /// is set. Otherwise only the first entry of targets is used, and a null or empty list
        /// counts as success.
        /// </summary>
        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            if (IsArray == false && tree.DData.QueryBoolean("ImpactTarget", false))
            {
                long targetId = tree.DData.QueryLong("Target");
                return await DoTarget(battleField, releaseID, battleField.GetUnit(targetId));
            }
            if (targets == null || targets.Length <= 0)
            {
                return true;
            }
            if (!await DoTarget(battleField, releaseID, battleField.GetUnit(targets[0])))
                return false;
            return true;
        }

        /// <summary>
        /// Without IsReverse, the tree's own unit turns to face the target; with it, the target
        /// turns to face the tree's unit. For example, an owner at x 5 and the other unit at x 2
        /// gives SetFlipX(true).
        /// </summary>
        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            if(target == null)
            {
                return true;
            }
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            SubUnit owner;
            SubUnit other;
            if(IsReverse)
            {
                owner = target;
                other = tree.SubUnit;
            }
            else
            {
                owner = tree.SubUnit;
                other = target;
            }
            owner.SetFlipX(other.Position.x < owner.Position.x);
            return true;
        }
    }
}
