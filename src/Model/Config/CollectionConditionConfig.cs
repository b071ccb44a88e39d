/*
 * Maps a condition id to its global requirement, giving GlobalAttrRequire.None when Get yields
 * null for the id.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品条件：条件 id 对应的全局条件
    /// </summary>
    public class CollectionConditionConfig : IConfig
    {
        public int Id { get; set; }

        public GlobalAttrRequire Require { get; set; }
    }

    public class CollectionConditionConfigCategory : ConfigCategory<CollectionConditionConfigCategory, CollectionConditionConfig>
    {
        public GlobalAttrRequire GetCollectionCondition(int cond) => this.Get(cond)?.Require ?? GlobalAttrRequire.None;
    }
}
