/*
 * Progress display node holding a prefab, a shared offset, add, maximum and real maximum values, a
 * destroy delay and an end effect. Execute only returns true, so the node contributes its data and
 * the two asset names that GetAllModels returns, even when they are null or empty.
 */
using System;
using System.Collections.Generic;

using ETModel;
using MongoDB.Bson.Serialization.Attributes;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("0_表现/播放进度")]
    public class NPPlayProcess : NPImpactData
    {
        [CustomLabel("预制体")]
        public string Prefab;

        [SerializeReference]
        [SharedValueReference("特效偏移")]
        public SharedFix3 Offset = new SharedFix3();

        [CustomLabel("增加值")]
        public float AddValue;

        [CustomLabel("最大值")]
        public float MaxValue;

        [CustomLabel("实际最大值")]
        public float RealMaxValue;

        [CustomLabel("延迟销毁")]
        public float DelayTime;

        [CustomLabel("结束特效")]
        public string EndEffect;

        [CustomLabel("是否释放者")]
        public bool IsSelf;

        protected override void OnInit()
        {
            IsSelfTarget = IsSelf;
        }

        public override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
        {
            return true;
        }
        
        public override List<string> GetAllModels()
        {
            return new List<string>() { Prefab, EndEffect };
        }
    }    
}
