/*
 * Lists which units each hero boost gift theme offers and the items each tier gives. Exists and
 * GetConfig scan all rows, to check a theme and unit pair or to fetch one tier.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 英雄助力礼包可选的英雄：Theme 主题可选 Unit；选了它之后第 No 档礼包给 Items（物品 id 与数量成对）
    /// </summary>
    public class HeroBoostGiftUnitConfig : IConfig
    {
        public int Id { get; set; }

        public int Theme { get; set; }

        public int Unit { get; set; }

        public int No { get; set; }

        public int[] Items { get; set; }
    }

    public class HeroBoostGiftUnitConfigCategory : ConfigCategory<HeroBoostGiftUnitConfigCategory, HeroBoostGiftUnitConfig>
    {
        public bool Exists(int theme, int unit) => this.Values.Any(c => c.Theme == theme && c.Unit == unit);

        /// <summary>
        /// Returns the first matching row, or null when that theme, unit and tier have no row.
        /// </summary>
        public HeroBoostGiftUnitConfig GetConfig(int theme, int unit, int no) => this.Values.FirstOrDefault(c => c.Theme == theme && c.Unit == unit && c.No == no);
    }
}
