/*
 * Config rows for equipment star levels, with the chip cost and awakening cap for each star.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 装备升星：Star 星升到下一星所需碎片，与该星数允许的觉醒等级
    /// </summary>
    public class EquipStarConfig : IConfig
    {
        public int Id { get; set; }

        public int Star { get; set; }

        public int Chip { get; set; }

        public int AwakeLimit { get; set; }
    }

    public class EquipStarConfigCategory : ConfigCategory<EquipStarConfigCategory, EquipStarConfig>
    {
        /// <summary>
        /// Type is ignored, and the first row with that star wins.
        /// </summary>
        public EquipStarConfig GetConfig(EquipType type, int star) => this.Values.FirstOrDefault(c => c.Star == star);

        /// <summary>
        /// A star with no row returns a cap of 0.
        /// </summary>
        public int GetStarLimitLevel(EquipType type, int star) => this.GetConfig(type, star)?.AwakeLimit ?? 0;
    }
}
