/*
 * Relic rows name a guarantee item, and a figure code packs a relic id and a level into one int.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 遗物：抽遗物时的保底道具 Item；展示位上的遗物编码为 配置 id × 1000 + 等级
    /// </summary>
    public class RelicConfig : IConfig
    {
        public int Id { get; set; }

        public int Item { get; set; }

        /// <summary>
        /// The level must stay below 1000 to round-trip, for example relic 12 at level 7 gives
        /// 12007.
        /// </summary>
        public static int BuildFigure(int classId, int level) => classId * 1000 + level;

        /// <summary>
        /// Splits by integer division and remainder, so 12007 gives (12, 7).
        /// </summary>
        public static (int, int) ParseFigure(int figure) => (figure / 1000, figure % 1000);
    }

    public class RelicConfigCategory : ConfigCategory<RelicConfigCategory, RelicConfig>
    {
        /// <summary>
        /// 本周保底道具：随机一个还没有的遗物的道具（都有了则任选）
        /// </summary>
        public int BuildGuardItem(Role role)
        {
            // Owned relics are keyed by id string in role.Relics, so rows whose id is present are
            // excluded.
            RelicConfig[] configs = this.Values.Where(c => !role.Relics.Contains(c.Id.ToString())).ToArray();
            if (configs.Length == 0)
            {
                // When every relic is owned, any row may be picked.
                configs = this.Values.ToArray();
            }
            // An empty table gives 0.
            return configs.Length == 0 ? 0 : configs[RandomX.I.Next(configs.Length)].Item;
        }
    }
}
