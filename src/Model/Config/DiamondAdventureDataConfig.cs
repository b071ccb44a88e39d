/*
 * Holds the event type for each node of each adventure level, and indexes the rows by (Level,
 * Node) once loading ends, so GetConfig can find a pair directly without scanning every row.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 钻石大冒险：第 Level 层节点 Node 的事件
    /// </summary>
    public class DiamondAdventureDataConfig : IConfig
    {
        public int Id { get; set; }

        public int Level { get; set; }

        public int Node { get; set; }

        public int EventType { get; set; }
    }

    public class DiamondAdventureDataConfigCategory : ConfigCategory<DiamondAdventureDataConfigCategory, DiamondAdventureDataConfig>
    {
        private readonly Dictionary<(int, int), DiamondAdventureDataConfig> m_ByNode = new Dictionary<(int, int), DiamondAdventureDataConfig>();

        protected override void EndInit()
        {
            // Clearing first means that if EndInit runs again, rows from an earlier load do not
            // stay in the index.
            this.m_ByNode.Clear();
            foreach (DiamondAdventureDataConfig config in this.Values)
            {
                // If two rows share a Level and Node, the later row in Values overwrites the
                // earlier one.
                this.m_ByNode[(config.Level, config.Node)] = config;
            }
        }

        public DiamondAdventureDataConfig GetConfig(int level, int node)
        {
            // A pair with no row gives null.
            return this.m_ByNode.TryGetValue((level, node), out DiamondAdventureDataConfig config) ? config : null;
        }
    }
}
