using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 收藏组技能
    /// </summary>
    public class CollectionGroupConfig : IConfig
    {
        public int Id { get; set; }
        public int Skill;
    }

    public class CollectionGroupConfigCategory : ConfigCategory<CollectionGroupConfigCategory, CollectionGroupConfig>
    {
        public CollectionGroupConfig GetSkillGroupConfig(int group)
        {
            CollectionGroupConfig config = this.Get(group);
            return config != null && config.Skill > 0 ? config : null;
        }
    }
}
