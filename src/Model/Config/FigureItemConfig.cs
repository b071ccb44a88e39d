/*
 * Describes figure items such as avatars, frames, titles and images, each tagged with a type and
 * optionally a unit. The category scans all rows in turn to collect the image items a player has
 * gotten according to the profile flags, to find a unit's avatar, and to find the largest id of a
 * type.
 */
using System.Collections.Generic;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 形象道具（头像、头像框、称号、形象图）
    /// </summary>
    public class FigureItemConfig : IConfig
    {
        /// <summary>
        /// The type value for player images, and the one type GetPlayerImage filters on.
        /// </summary>
        public const int PlayerImage = 4;

        public int Id { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// 单位的头像：对应的单位 id
        /// </summary>
        public int Unit { get; set; }
    }

    public class FigureItemConfigCategory : ConfigCategory<FigureItemConfigCategory, FigureItemConfig>
    {
        /// <summary>
        /// 玩家已获得的形象图
        /// </summary>
        public List<int> GetPlayerImage(Player player)
        {
            List<int> images = new List<int>();
            foreach (FigureItemConfig config in this.Values)
            {
                // Results keep the order of Values.
                if (config.Type == FigureItemConfig.PlayerImage && PlayerProfile.GotFigures.Check(player.Profile, config.Id))
                {
                    images.Add(config.Id);
                }
            }
            return images;
        }

        /// <summary>
        /// 单位的头像，没有为 0
        /// </summary>
        public int GetUnitIcon(UnitConfig config)
        {
            foreach (FigureItemConfig item in this.Values)
            {
                // The first row in Values order whose Unit matches wins.
                if (item.Unit == config.Id)
                {
                    return item.Id;
                }
            }
            return 0;
        }

        /// <summary>
        /// 某类形象道具的最大 Id
        /// </summary>
        public int GetMaxId(int type)
        {
            // Starting at 0 means a type with no rows, or with only non-positive ids, returns 0.
            int max = 0;
            foreach (FigureItemConfig config in this.Values)
            {
                if (config.Type == type && config.Id > max)
                {
                    max = config.Id;
                }
            }
            return max;
        }
    }
}
