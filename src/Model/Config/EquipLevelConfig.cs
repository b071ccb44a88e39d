/*
 * Looks up equipment enhancement exp per level and totals the exp already put into a piece.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 装备强化等级：Id 为等级，Exp 为升到该级所需经验
    /// </summary>
    public class EquipLevelConfig : IConfig
    {
        public int Id { get; set; }

        public int Exp { get; set; }
    }

    public class EquipLevelConfigCategory : ConfigCategory<EquipLevelConfigCategory, EquipLevelConfig>
    {
        /// <summary>
        /// 升到 level 所需经验；没有这一级时无法再升
        /// </summary>
        public int GetLevelExp(EquipType type, int level) => this.Get(level)?.Exp ?? int.MaxValue;

        /// <summary>
        /// 装备已投入的经验：到当前等级的全部经验加上当前经验
        /// </summary>
        public int GetEquipExp(Player player, EquipType type, int level, Quality quality, int exp)
        {
            // Adds the Exp of every level row up to and including level. With rows 1:10, 2:20 and
            // 3:40, a level 2 piece holding 5 exp counts 10+20+5 = 35; player, type and quality do
            // not change the result.
            return this.Values.Where(c => c.Id <= level).Sum(c => c.Exp) + exp;
        }
    }
}
