/*
 * Keeps one ThemeModuleData per theme id for its current period. Start creates the data, or reuses
 * it when the start time matches, and marks it working. Stop only clears the working flag, and Get
 * returns data only for the matching start time. SaveAsync serialises all entries to JSON in a
 * static dictionary keyed by module name. RestoreAsync rebuilds the entries from that JSON and
 * replaces whatever the module held.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 主题活动的全服数据模块：每个活动 id 一份本期数据；存档（Save）为进程内的快照（没有数据库，存档不跨进程）
    /// </summary>
    public abstract class ThemeModule
    {
        /// <summary>
        /// Static, so snapshots are shared by all instances with the same Name and survive Clear.
        /// </summary>
        private static readonly Dictionary<string, string> s_Saved = new Dictionary<string, string>();

        protected readonly Dictionary<int, ThemeModuleData> m_Datas = new Dictionary<int, ThemeModuleData>();

        /// <summary>
        /// 模块名：类名去掉 Module
        /// </summary>
        public string Name => this.GetType().Name.Replace("Module", "");

        protected abstract ThemeModuleData CreateData();

        /// <summary>
        /// 活动开始：同一期沿用已有数据，新的一期重新建
        /// </summary>
        public void Start(int id, long startTime)
        {
            // A different start time means a new period, so the old entry and its values are
            // dropped.
            if (!this.m_Datas.TryGetValue(id, out ThemeModuleData data) || data.StartTime != startTime)
            {
                data = this.CreateData();
                data.ThemeId = id;
                data.StartTime = startTime;
                this.m_Datas[id] = data;
            }
            // This also runs for reused data, so restarting the same period resumes the existing
            // values.
            data.Working = true;
        }

        public void Stop(int id)
        {
            if (this.m_Datas.TryGetValue(id, out ThemeModuleData data))
            {
                data.Working = false;
            }
        }

        public ThemeModuleData Get(int id, long startTime)
        {
            // Returns null for an unknown id or a stale period, whether or not it is working.
            return this.m_Datas.TryGetValue(id, out ThemeModuleData data) && data.StartTime == startTime ? data : null;
        }

        protected ThemeModuleData GetWorkingData(int id)
        {
            // Checks only the working flag, not the start time.
            return this.m_Datas.TryGetValue(id, out ThemeModuleData data) && data.Working ? data : null;
        }

        public void Clear()
        {
            this.m_Datas.Clear();
        }

        public void Save()
        {
            // Starts SaveAsync without awaiting it.
            this.SaveAsync().Coroutine();
        }

        public async ETTask SaveAsync()
        {
            DData all = new DData();
            foreach (ThemeModuleData data in this.m_Datas.Values)
            {
                // The outer key is the theme id; start time and working flag sit beside the data's
                // own entries.
                all[data.ThemeId.ToString()] = new DData("start", data.StartTime, "working", data.Working, "data", new DData(data));
            }
            s_Saved[this.Name] = all.ToJson();
            await ETTask.CompletedTask;
        }

        public async ETTask RestoreAsync()
        {
            // With no snapshot under this name, the current data is left untouched.
            if (!s_Saved.TryGetValue(this.Name, out string json))
            {
                return;
            }
            await ETTask.CompletedTask;
            // Clearing happens only once a snapshot exists, and then ids absent from it are
            // removed.
            this.m_Datas.Clear();
            foreach (KeyValuePair<string, object> pair in DData.FromJson(json))
            {
                DData saved = DData.ConvertTo<DData>(pair.Value);
                ThemeModuleData data = this.CreateData();
                foreach (KeyValuePair<string, object> entry in saved.QueryData("data"))
                {
                    data[entry.Key] = entry.Value;
                }
                // The id, start time and working flag are set after the stored keys are copied
                // back into the data.
                data.ThemeId = int.Parse(pair.Key);
                data.StartTime = saved.QueryLong("start");
                data.Working = saved.QueryBoolean("working");
                this.m_Datas[data.ThemeId] = data;
            }
        }
    }
}
