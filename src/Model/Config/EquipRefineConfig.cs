/*
 * Config rows for equipment refine levels, giving the enhancement cap at each refine level and up
 * to three item costs for the next one.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 装备精炼：精炼等级 SLevel 时的强化等级上限，与升到下一精炼等级的消耗
    /// </summary>
    public class EquipRefineConfig : IConfig
    {
        public int Id { get; set; }

        public int SLevel { get; set; }

        public int MaxLevel { get; set; }

        public int Item1 { get; set; }

        public int ItemCount1 { get; set; }

        public int Item2 { get; set; }

        public int ItemCount2 { get; set; }

        public int Item3 { get; set; }

        public int ItemCount3 { get; set; }
    }

    public class EquipRefineConfigCategory : ConfigCategory<EquipRefineConfigCategory, EquipRefineConfig>
    {
        /// <summary>
        /// Matches on SLevel alone and ignores type; the first matching row wins, and a refine
        /// level with no row gives null.
        /// </summary>
        public EquipRefineConfig GetConfig(EquipType type, int sLevel) => this.Values.FirstOrDefault(c => c.SLevel == sLevel);
    }
}
