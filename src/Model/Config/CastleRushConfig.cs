/*
 * Holds castle rush pool rows and filters them by GroupId, each row giving its first item pair as
 * a bonus.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 城堡冲刺的奖池：组 GroupId（ThemesConfig.GroupId）内按 Weight 抽一行，得 Items 的第一项
    /// </summary>
    public class CastleRushConfig : IConfig
    {
        public int Id { get; set; }

        public int GroupId { get; set; }

        public int Weight { get; set; }

        public int[] Items { get; set; }

        /// <summary>
        /// Needs Items to hold at least an id and a count, otherwise it returns null instead of a
        /// bonus.
        /// </summary>
        public BonusInfo GetFirstBonus() => this.Items != null && this.Items.Length >= 2 ? BonusInfo.Build(this.Items[0], this.Items[1]) : null;
    }

    public class CastleRushConfigCategory : ConfigCategory<CastleRushConfigCategory, CastleRushConfig>
    {
        public List<CastleRushConfig> GetGroup(int groupId) => this.Values.Where(c => c.GroupId == groupId).ToList();
    }
}
