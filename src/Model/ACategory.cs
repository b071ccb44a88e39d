/*
 * Config tables keyed by row id: Load replaces all rows, tracks the highest id, then lets
 * subclasses build indexes in EndInit. ConfigCategory adds a singleton that is loaded on first
 * access, and Reload drops it so the next access loads it again.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 配置表：按 Id 存放一张表的所有行
    /// </summary>
    public abstract class ACategory<T> where T : class, IConfig
    {
        protected readonly Dictionary<int, T> m_Configs = new Dictionary<int, T>();

        public int MaxId { get; private set; }

        public T Get(int id)
        {
            // Unknown ids give null rather than throwing.
            return this.m_Configs.TryGetValue(id, out T config) ? config : null;
        }

        public IConfig[] GetAll()
        {
            return this.m_Configs.Values.Cast<IConfig>().ToArray();
        }

        public Dictionary<int, T>.ValueCollection Values => this.m_Configs.Values;

        public IEnumerable<int> Keys => this.m_Configs.Keys;

        public List<int> GetKeys() => this.m_Configs.Keys.ToList();

        public void Load(IEnumerable<T> rows)
        {
            this.m_Configs.Clear();
            // Reset first so a reload keeps no old rows or old maximum; an empty table leaves
            // MaxId at 0.
            this.MaxId = 0;
            foreach (T row in rows)
            {
                // A duplicate id keeps the last row read.
                this.m_Configs[row.Id] = row;
                if (row.Id > this.MaxId)
                {
                    this.MaxId = row.Id;
                }
            }
            this.EndInit();
        }

        /// <summary>
        /// 读完所有行之后建立索引
        /// </summary>
        protected virtual void EndInit()
        {
        }
    }

    /// <summary>
    /// 单例配置表：第一次访问 Instance 时读 config/{行类型名}.json
    /// </summary>
    public abstract class ConfigCategory<TSelf, T> : ACategory<T> where TSelf : ConfigCategory<TSelf, T>, new() where T : class, IConfig
    {
        private static TSelf s_Instance;

        public static TSelf Instance => s_Instance ??= ConfigHelper.LoadCategory<TSelf, T>();

        public static void Reload()
        {
            // Only clears the cached instance; anyone holding the old table keeps its rows.
            s_Instance = null;
        }
    }
}
