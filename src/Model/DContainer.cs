/*
 * Keeps a keyed map of child entities mirrored in the container's own data, so each entry's data
 * also sits under its key in the container. New creates an entry through the subclass factory,
 * gives it the key and the container's Domain, imports its data, and records it. Import rebuilds
 * everything from a DData by calling New for each key. The generic subclass adds typed access and
 * int and long keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 存档数据的容器：按字符串键存放同类条目，条目的数据即容器数据中该键的值
    /// 整数配置 id 用十进制作键，实例 id（long）用 UID 作键
    /// </summary>
    public abstract class DContainer : DEntity
    {
        /// <summary>
        /// Holds entries under the same keys as m_Data; New, Remove, Clear and Import each change
        /// both so they stay in step.
        /// </summary>
        private readonly Dictionary<string, DEntity> m_Entries = new Dictionary<string, DEntity>();

        protected abstract DEntity CreateEntry(string index, DData data);

        public int Count => this.m_Entries.Count;

        public IEnumerable<string> Keys => this.m_Entries.Keys;

        public IEnumerable<DEntity> Values => this.m_Entries.Values;

        public bool Contains(string index) => this.m_Entries.ContainsKey(index);

        public DEntity Get(string index)
        {
            // A null key gives null instead of reaching the dictionary, which would throw.
            return index != null && this.m_Entries.TryGetValue(index, out DEntity entry) ? entry : null;
        }

        public DEntity New(string index, DData data)
        {
            DEntity entry = this.CreateEntry(index, data);
            // When the factory returns null, nothing is stored for that key.
            if (entry == null)
            {
                return null;
            }
            entry.Index = index;
            entry.Domain = this.Domain;
            entry.Import(data ?? new DData());
            // An existing key is replaced rather than rejected.
            this.m_Entries[index] = entry;
            // Writes the entry's data into the container under the same key.
            this.Set(index, entry.GetReadOnlyData());
            return entry;
        }

        public T Query<T>(string index) where T : DEntity => this.Get(index) as T;

        public bool Remove(string index)
        {
            if (index == null || !this.m_Entries.Remove(index))
            {
                return false;
            }
            this.m_Data.Remove(index);
            this.SetDirty();
            return true;
        }

        public void Clear()
        {
            this.m_Entries.Clear();
            this.m_Data.Clear();
            this.SetDirty();
        }

        public override void Import(DData data)
        {
            this.m_Entries.Clear();
            // Resets the container's own data to empty before rebuilding, so keys absent from data
            // are dropped; null data leaves the container empty.
            base.Import(new DData());
            if (data == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> pair in data.ToList())
            {
                // Each value is converted to a DData before it becomes an entry.
                this.New(pair.Key, DData.ConvertTo<DData>(pair.Value));
            }
        }
    }

    /// <summary>
    /// 条目类型为 T 的容器
    /// </summary>
    public class DContainer<T> : DContainer where T : DEntity, new()
    {
        /// <summary>
        /// Every key gets a fresh T; the key and data arguments are not used here.
        /// </summary>
        protected override DEntity CreateEntry(string index, DData data) => new T();

        public new IEnumerable<T> Values => base.Values.Cast<T>();

        public new T Get(string index) => base.Get(index) as T;

        /// <summary>
        /// Int ids use decimal text as the key: id 42 looks up "42".
        /// </summary>
        public T Get(int id) => this.Get(id.ToString());

        /// <summary>
        /// Long instance ids go through UID() to form the key.
        /// </summary>
        public T Get(long iid) => this.Get(iid.UID());

        public T2 Query<T2>(int id) where T2 : T => this.Get(id) as T2;

        public bool Contains(int id) => this.Contains(id.ToString());
    }
}
