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
    }
}
