using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 收藏组：组内收藏品都激活后，组等级为最低星数 + 1（不超过 MaxLevel + 1）；组技能的等级即组等级
    /// </summary>
    public class CollectionGroupConfig : IConfig
    {
        public int Id { get; set; }

        public int[] Collections { get; set; } = new int[0];

        public int MaxLevel { get; set; }

        public int Skill { get; set; }
    }

    public class CollectionGroupConfigCategory : ConfigCategory<CollectionGroupConfigCategory, CollectionGroupConfig>
    {
        public int GetGroupByCollection(int collection) => this.Values.FirstOrDefault(c => c.Collections.Contains(collection))?.Id ?? 0;

        public List<int> GetCollectionsById(int collection) => this.Get(this.GetGroupByCollection(collection))?.Collections.ToList() ?? new List<int>();

        public int GetSkillGroup(int skillId) => this.Values.FirstOrDefault(c => c.Skill == skillId)?.Id ?? 0;
    }
}
