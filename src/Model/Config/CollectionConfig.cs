/*
 * Holds collection rows and, once loading ends, indexes each global requirement to the ids of the
 * collections that have a condition-type fixed attribute on it. The index reads
 * CollectionAttrConfigCategory and CollectionConditionConfigCategory, so both need to be loaded
 * before this category finishes its init.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 收藏品：基础属性与固定属性（CollectionAttrConfig 的 id），激活时加的收藏值
    /// </summary>
    public class CollectionConfig : IConfig
    {
        public int Id { get; set; }

        public int Quality { get; set; }

        public CollectType Type { get; set; }

        public int MaxStar { get; set; }

        public int CollectValue { get; set; }

        public int[] BaseAttr { get; set; } = new int[0];

        public int[] FixedAttr { get; set; } = new int[0];
    }

    public class CollectionConfigCategory : ConfigCategory<CollectionConfigCategory, CollectionConfig>
    {
        /// <summary>
        /// The outer key is the requirement cast to int, and the inner dictionary works as a set of
        /// collection ids whose values are all true.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, bool>> m_AttrCollections = new Dictionary<int, Dictionary<int, bool>>();

        /// <summary>
        /// 固定属性里有该条件（GlobalAttrRequire）的收藏品
        /// </summary>
        public Dictionary<int, bool> GetAttrCollections(int require)
        {
            // Returns null, not an empty map, for a requirement that no collection uses.
            return this.m_AttrCollections.TryGetValue(require, out Dictionary<int, bool> map) ? map : null;
        }

        protected override void EndInit()
        {
            this.m_AttrCollections.Clear();
            foreach (CollectionConfig config in this.Values)
            {
                foreach (int attrId in config.FixedAttr)
                {
                    CollectionAttrConfig attr = CollectionAttrConfigCategory.Instance.Get(attrId);
                    // Missing attribute ids and non-condition attributes are skipped, and an
                    // unknown Cond maps to GlobalAttrRequire.None and is indexed under it.
                    if (attr == null || attr.Type != ArtifactAttrType.Condition)
                    {
                        continue;
                    }
                    int require = (int)CollectionConditionConfigCategory.Instance.GetCollectionCondition(attr.Cond);
                    if (!this.m_AttrCollections.TryGetValue(require, out Dictionary<int, bool> map))
                    {
                        this.m_AttrCollections[require] = map = new Dictionary<int, bool>();
                    }
                    map[config.Id] = true;
                }
            }
        }
    }
}
