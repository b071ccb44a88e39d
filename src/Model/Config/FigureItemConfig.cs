using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 形象道具（头像、头像框、称号、形象图）
    /// </summary>
    public class FigureItemConfig : IConfig
    {
        public const int PlayerImage = 4;

        public int Id { get; set; }

        public int Type { get; set; }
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
                if (config.Type == FigureItemConfig.PlayerImage && PlayerProfile.GotFigures.Check(player.Profile, config.Id))
                {
                    images.Add(config.Id);
                }
            }
            return images;
        }
    }
}
