/*
 * Moves the tree's skill position to a fixed base point plus one offset taken from PosArray. The
 * offset is chosen in order, at random with repeats, or at random without repeats.
 */
using System;
using ETModel;
using NPBehave;

namespace ETHotfix
{
    [Serializable]
    [NodeMenuLabel("1_技能位置/随机技能位置偏移")]
    public class NPSetRandPos: NPImpactData
    {
        [CustomLabel("个数")]
        public int Count;

        [CustomLabel("随机")]
        public bool IsRandom;

        [CustomLabel("可重复")]
        public bool IsRepeat;

        public VectorArray PosArray = new VectorArray();

        /// <summary>
        /// Cursor and drawn order that persist across runs of the same node; OnStop clears them.
        /// </summary>
        [NonSerialized]
        private int m_Index;
        [NonSerialized]
        private int[] m_Array;

        public override bool IsArray => true;

        protected override bool IsChangePos => true;

        protected override void OnStop()
        {
            base.OnStop();
            m_Array = null;
            m_Index = 0;
        }

        public override async ETTask<bool> DoArray(BaseBattleField battleField, long releaseID, LongArray targets)
        {
            ETRuntimeTree tree = OwnerRuntimeTree as ETRuntimeTree;
            // A null or empty PosArray logs an error and succeeds without moving anything.
            if (PosArray == null || PosArray.List.Count == 0)
            {
                Log.Error("设置了空的位置组");
                return true;
            }
            // The base point is stored once as "LockPos", so every call offsets from the same
            // place instead of stacking offsets.
            if(!tree.DData.ContainsKey("LockPos"))
            {
                tree.DData.Set("LockPos", tree.DData.QueryFix3("Position"));
            }
            Fix3 lockPos = tree.DData.QueryFix3("LockPos");
            int count = PosArray.List.Count;
            int index;
            // In-order mode cycles through the indices, for example 0, 1, 2, 0 for three entries.
            if(!IsRandom)
            {
                index = m_Index;
                m_Index++;
                if(m_Index >= count)
                {
                    m_Index = 0;
                }
            }
            else if(IsRepeat)
            {
                index = battleField.BattleInfo.FightRandom.Next(count);
            }
            else
            {
                // Each cycle starts with a fresh draw of Count indices, or of all entries when
                // Count is 0 or less. The cursor walks that draw before wrapping.
                if(m_Array == null || m_Index == 0)
                {
                    m_Array = battleField.BattleInfo.FightRandom.SelectNFromM(count, Count > 0? Count: count);
                }
                index = m_Array[m_Index];
                m_Index++;
                if(m_Index >= m_Array.Length)
                {
                    m_Index = 0;
                }
            }
            var offset = PosArray[index].Value;
            // X is multiplied by the unit's Forward so the offset mirrors with the unit's facing.
            if(offset.x != 0)
            {
                offset.x *= tree.SubUnit.Forward;
            }
            lockPos += offset;
            tree.SetPosition(lockPos);
            return true;
        }
    }
}
