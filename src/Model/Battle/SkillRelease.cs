/*
 * Keeps each skill release's data by id with a reference count and a list of end callbacks. Create
 * starts a release at one reference, RefRetain adds holders and each RefRelease drops one; at zero
 * the data and count are removed and the callbacks run. Ids without a count are ignored by both.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能释放记录：每次释放一份数据（创建时计一次引用），引用计数归零时移除并执行其结束回调
    /// </summary>
    public class SkillRelease
    {
        /// <summary>
        /// With SkillDebug on, a release's end is logged only when its skill's MainID equals
        /// SkillDebugID.
        /// </summary>
        public static bool SkillDebug;

        public static int SkillDebugID;

        private readonly Dictionary<long, DData> m_Datas = new Dictionary<long, DData>();

        private readonly Dictionary<long, int> m_Refs = new Dictionary<long, int>();

        private readonly Dictionary<long, List<Action>> m_Actions = new Dictionary<long, List<Action>>();

        public bool Contains(long releaseId) => this.m_Datas.ContainsKey(releaseId);

        /// <summary>
        /// Overwrites any entry for the id and resets its count to 1, but keeps callbacks already
        /// queued for it.
        /// </summary>
        public DData Create(long releaseId)
        {
            DData data = new DData();
            this.m_Datas[releaseId] = data;
            this.m_Refs[releaseId] = 1;
            return data;
        }

        public DData Get(long releaseId)
        {
            return this.m_Datas.TryGetValue(releaseId, out DData data) ? data : null;
        }

        public void RefRetain(long releaseId, int count = 1)
        {
            if (this.m_Refs.ContainsKey(releaseId))
            {
                this.m_Refs[releaseId] += count;
            }
        }

        /// <summary>
        /// Example: Create gives 1, RefRetain(id, 2) gives 3, and the third RefRelease ends the
        /// release. Data is removed before callbacks run, so Get returns null inside them.
        /// </summary>
        public void RefRelease(long releaseId)
        {
            if (!this.m_Refs.TryGetValue(releaseId, out int count))
            {
                return;
            }
            if (--count > 0)
            {
                this.m_Refs[releaseId] = count;
                return;
            }
            if (SkillDebug && this.Get(releaseId)?.Query<SkillData>("SkillData")?.Config.MainID == SkillDebugID)
            {
                Log.Info($"技能释放结束引用： {releaseId}");
            }
            this.m_Refs.Remove(releaseId);
            this.m_Datas.Remove(releaseId);
            if (this.m_Actions.Remove(releaseId, out List<Action> actions))
            {
                foreach (Action action in actions)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// The id need not exist yet; callbacks run in the order added, once a count for the id
        /// reaches zero.
        /// </summary>
        public void AddReleaseAction(long releaseId, Action action)
        {
            if (!this.m_Actions.TryGetValue(releaseId, out List<Action> list))
            {
                this.m_Actions[releaseId] = list = new List<Action>();
            }
            list.Add(action);
        }

        /// <summary>
        /// Drops everything without running any queued callbacks.
        /// </summary>
        public void Clear()
        {
            this.m_Datas.Clear();
            this.m_Refs.Clear();
            this.m_Actions.Clear();
        }
    }
}
