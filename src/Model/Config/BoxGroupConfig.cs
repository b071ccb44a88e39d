/*
 * Describes each box by its item id and collects, once loading ends, the boxes that can be
 * assembled from chips; its items come from BoxConfigCategory grouped by the same id.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 宝箱：Id 为宝箱道具 id；FirstItems 为首开时随机给一项的 BoxConfig id
    /// </summary>
    public class BoxGroupConfig : IConfig
    {
        public int Id { get; set; }
        public BoxType BoxType { get; set; }
        public List<int> FirstItems { get; set; } = new List<int>();
        /// <summary>
        /// 集齐 ChipNum 个 ChipId 碎片可合成此宝箱（0 为不可合成）
        /// </summary>
        public int ChipId { get; set; }
        public int ChipNum { get; set; }

        public List<BoxConfig> GetItems() => BoxConfigCategory.Instance.GetItems(this.Id);
    }

    public class BoxGroupConfigCategory : ConfigCategory<BoxGroupConfigCategory, BoxGroupConfig>
    {
        public readonly List<BoxGroupConfig> GolinBoxList = new List<BoxGroupConfig>();

        protected override void EndInit()
        {
            // Rebuilt from scratch on each load, keeping only rows where both ChipId and ChipNum
            // are above zero.
            this.GolinBoxList.Clear();
            foreach (BoxGroupConfig config in this.Values)
            {
                if (config.ChipId > 0 && config.ChipNum > 0)
                {
                    this.GolinBoxList.Add(config);
                }
            }
        }
    }
}
