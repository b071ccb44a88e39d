/*
 * Counts how many worn pieces fall in each equipment set, so set skills can be checked against
 * Need1 and Need2. Three GetEquipGroupSkills overloads take hero equipment objects, instance ids
 * resolved through the player's role, or DData records with a Group field. All three feed into
 * Count, which ignores any group that has no set row. GetGroup finds the set that lists a given
 * item.
 */
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// 组内的装备
        /// </summary>
        public int[] Items = new int[0];

        public List<int> GetItems() => this.Items.ToList();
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

        /// <summary>
        /// 穿着的英雄装备（实例 id）按套装组计件
        /// </summary>
        public Dictionary<int, int> GetEquipGroupSkills(Player player, List<long> equipIIDs)
        {
            // Ids that resolve to null are dropped before counting.
            return this.GetEquipGroupSkills(equipIIDs.Select(iid => player.Role.HeroEquips.Get(iid)).Where(e => e != null).ToList());
        }

        /// <summary>
        /// 装备所属的套装组，没有为 0
        /// </summary>
        public int GetGroup(int classId) => this.Values.FirstOrDefault(c => c.Items.Contains(classId))?.Id ?? 0;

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
            // A group id with no set row is skipped, so pieces outside every set add nothing to
            // the result.
            if (this.Get(group) == null)
            {
                return;
            }
            // TryGetValue leaves count at 0 the first time a group is seen; for example, three
            // pieces of set 5 end as {5: 3}.
            groups.TryGetValue(group, out int count);
            groups[group] = count + 1;
        }
    }
}
