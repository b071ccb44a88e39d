/*
 * Stores box contents as one row per reward and groups the rows by Group, the box item id, once
 * loading ends, so GetItems returns a box's rows without a scan; box-level data comes from
 * BoxGroupConfigCategory through the forwarding members.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 宝箱内容：Group 为宝箱道具 id，一行一项奖励
    /// </summary>
    public class BoxConfig : IConfig
    {
        public int Id { get; set; }
        public int Group { get; set; }
        public int ClassId { get; set; }
        public int Amount { get; set; }
        public int Weight { get; set; }
        /// <summary>
        /// 非 0 时这一项（本身是宝箱）按此种子开出固定结果
        /// </summary>
        public long Seed { get; set; }
    }

    public class BoxConfigCategory : ConfigCategory<BoxConfigCategory, BoxConfig>
    {
        private readonly Dictionary<int, List<BoxConfig>> m_Groups = new Dictionary<int, List<BoxConfig>>();

        protected override void EndInit()
        {
            // Cleared first so a reload does not append to the lists built by the previous load.
            this.m_Groups.Clear();
            foreach (BoxConfig config in this.Values)
            {
                if (!this.m_Groups.TryGetValue(config.Group, out List<BoxConfig> list))
                {
                    this.m_Groups[config.Group] = list = new List<BoxConfig>();
                }
                list.Add(config);
            }
        }

        /// <summary>
        /// 宝箱道具 id 对应的宝箱
        /// </summary>
        public BoxGroupConfig GetConfig(int id) => BoxGroupConfigCategory.Instance.Get(id);

        /// <summary>
        /// 可用碎片合成的宝箱
        /// </summary>
        public List<BoxGroupConfig> GolinBoxList => BoxGroupConfigCategory.Instance.GolinBoxList;

        public List<BoxConfig> GetItems(int group)
        {
            // An unknown group yields a new empty list, not null, while a known group returns the
            // cached list itself, so changing it changes the index.
            return this.m_Groups.TryGetValue(group, out List<BoxConfig> list) ? list : new List<BoxConfig>();
        }
    }
}
