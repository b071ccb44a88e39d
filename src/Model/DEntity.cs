/*
 * Base for saved records whose whole state lives in one DData. Subclass properties read it through
 * typed Query calls and write through Set, which also raises IsDirty. Import swaps in the backing
 * bag, and Index and Domain tie the record to its key and its owning role.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 存档数据：状态保存在一个 DData 里，属性按键读写它
    /// </summary>
    public abstract class DEntity
    {
        protected DData m_Data = new DData();

        /// <summary>
        /// 在所属容器中的键
        /// </summary>
        public string Index { get; set; }

        /// <summary>
        /// 所属角色
        /// </summary>
        public Role Domain { get; set; }

        public bool IsDirty { get; private set; }

        public DData GetReadOnlyData() => this.m_Data;

        public virtual void Import(DData data)
        {
            // Keeps the given bag itself rather than a copy, and null becomes an empty bag.
            // IsDirty is left unchanged.
            this.m_Data = data ?? new DData();
        }

        public void SetDirty(bool dirty = true)
        {
            this.IsDirty = dirty;
        }

        protected void Set(string key, object value)
        {
            this.m_Data[key] = value;
            this.IsDirty = true;
        }

        public long GetLong(string key) => this.m_Data.QueryLong(key);

        public int GetInt(string key) => this.m_Data.QueryInt(key);

        public void SetInt(string key, int value) => this.Set(key, value);

        /// <summary>
        /// 定点数按 decimals 倍存成整数
        /// </summary>
        public Fix64 GetFix64(string key, int decimals) => (Fix64)this.GetLong(key) / decimals;

        /// <summary>
        /// For example, with decimals 100, 2.5 is stored as 250 and GetFix64 reads back 250 / 100 =
        /// 2.5. Math.Round rounds halves to even.
        /// </summary>
        public void SetFix64(string key, Fix64 value, int decimals) => this.Set(key, (long)Math.Round(value.dbl_value * decimals));

        /// <summary>
        /// 存在数据里的可变对象（集合等）：读回的值先转换成 T 再放回，之后的修改即存档
        /// </summary>
        protected T GetObject<T>(string key) where T : class, new()
        {
            if (!(this.m_Data.Query(key) is T value))
            {
                // Stores the converted or new object without raising IsDirty. Edits to the
                // returned object change m_Data in place and do not set IsDirty either.
                value = this.m_Data.Query<T>(key) ?? new T();
                this.m_Data[key] = value;
            }
            return value;
        }

        /// <summary>
        /// 不放进容器的独立条目（如临时生成的装备）
        /// </summary>
        protected static T Create<T>(DEntity parent, string key, DData data) where T : DEntity, new()
        {
            T entity = new T { Index = key, Domain = parent?.Domain };
            entity.Import(data);
            return entity;
        }
    }
}
