/*
 * Holds collection groups with their skill and maps a collection or a skill back to its group by
 * scanning the rows.
 */
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// 组内收藏品；都激活后组等级为最低星数 + 1（不超过 MaxLevel + 1），组技能的等级即组等级
        /// </summary>
        public int[] Collections = new int[0];
        public int MaxLevel;
    }

    public class CollectionGroupConfigCategory : ConfigCategory<CollectionGroupConfigCategory, CollectionGroupConfig>
    {
        public CollectionGroupConfig GetSkillGroupConfig(int group)
        {
            CollectionGroupConfig config = this.Get(group);
            // A group whose Skill is 0 or less counts as having no skill group and gives null.
            return config != null && config.Skill > 0 ? config : null;
        }

        /// <summary>
        /// Gives the first group whose Collections contains the id, or 0 if none does, and
        /// GetCollectionsById builds on it, returning an empty list when the collection has no
        /// group.
        /// </summary>
        public int GetGroupByCollection(int collection) => this.Values.FirstOrDefault(c => c.Collections.Contains(collection))?.Id ?? 0;

        public List<int> GetCollectionsById(int collection) => this.Get(this.GetGroupByCollection(collection))?.Collections.ToList() ?? new List<int>();

        public int GetSkillGroup(int skillId) => this.Values.FirstOrDefault(c => c.Skill == skillId)?.Id ?? 0;
    }
}
