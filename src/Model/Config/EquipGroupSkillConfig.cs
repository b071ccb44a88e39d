using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 装备套装：件数达到 Need1/Need2 时的技能
    /// </summary>
    public class EquipGroupSkillConfig : IConfig
    {
        public int Id { get; set; }
        public int Need1;
        public int Need2;
        public int Skill1;
        public int Skill2;
    }

    public class EquipGroupSkillConfigCategory : ConfigCategory<EquipGroupSkillConfigCategory, EquipGroupSkillConfig>
    {
        public Dictionary<int, int> GetEquipGroupSkills(List<HeroEquipEns> equips)
        {
            Dictionary<int, int> groups = new Dictionary<int, int>();
            foreach (HeroEquipEns equip in equips)
            {
                this.Count(groups, equip.Group);
            }
            return groups;
        }

        public Dictionary<int, int> GetEquipGroupSkills(List<DData> equips)
        {
            Dictionary<int, int> groups = new Dictionary<int, int>();
            foreach (DData equip in equips)
            {
                this.Count(groups, equip.QueryInt("Group"));
            }
            return groups;
        }

        private void Count(Dictionary<int, int> groups, int group)
        {
            if (this.Get(group) == null)
            {
                return;
            }
            groups.TryGetValue(group, out int count);
            groups[group] = count + 1;
        }
    }
}
