/*
 * Defines one collection attribute row and works out the cap on the condition multiplier for a
 * given star.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品属性：激活给 Value，每升一星给 Grow；条件属性再乘以条件达成的倍数（每 Require 一倍，不超过当前星数的上限）
    /// </summary>
    public class CollectionAttrConfig : IConfig
    {
        public int Id { get; set; }

        public string Attr { get; set; }

        public Fix64 Value { get; set; }

        public Fix64 Grow { get; set; }

        /// <summary>
        /// 属性为 ExtBonus 时给的道具
        /// </summary>
        public int Item { get; set; }

        public ArtifactAttrType Type { get; set; }

        public int Cond { get; set; }

        public int Require { get; set; }

        /// <summary>
        /// 各星数（0 星起）条件倍数的上限，0 为不限
        /// </summary>
        public int[] Limit { get; set; } = new int[0];

        public int GetLimit(int star)
        {
            // An empty Limit gives 0, meaning no cap, and stars past the end use the last entry,
            // e.g. Limit [1, 2, 4] gives 1 at star 0 and 4 at star 5.
            return this.Limit.Length == 0 ? 0 : this.Limit[System.Math.Min(star, this.Limit.Length - 1)];
        }
    }

    public class CollectionAttrConfigCategory : ConfigCategory<CollectionAttrConfigCategory, CollectionAttrConfig>
    {
    }
}
