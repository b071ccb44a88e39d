using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 套装：同组装备穿够 Need1/Need2 件得到 Skill1/Skill2
    /// </summary>
    public class EquipGroupSkillConfig : IConfig
    {
        public int Id { get; set; }

        public int[] Items { get; set; }

        public int Need1 { get; set; }

        public int Skill1 { get; set; }

        public int Need2 { get; set; }

        public int Skill2 { get; set; }

        public List<int> GetItems() => this.Items.ToList();
    }

    public class EquipGroupSkillConfigCategory : ConfigCategory<EquipGroupSkillConfigCategory, EquipGroupSkillConfig>
    {
        /// <summary>
        /// 装备所属的套装组，没有为 0
        /// </summary>
        public int GetGroup(int classId) => this.Values.FirstOrDefault(c => c.Items.Contains(classId))?.Id ?? 0;

        /// <summary>
        /// 穿着的英雄装备按套装组计件：组 → 件数
        /// </summary>
        public Dictionary<int, int> GetEquipGroupSkills(Player player, List<long> equipIIDs)
        {
            Dictionary<int, int> groups = new Dictionary<int, int>();
            foreach (long iid in equipIIDs)
            {
                HeroEquipEns equip = player.Role.HeroEquips.Get(iid);
                int group = equip == null ? 0 : this.GetGroup(equip.ClassId);
                if (group > 0)
                {
                    groups[group] = groups.GetValueOrDefault(group) + 1;
                }
            }
            return groups;
        }
    }
}
