/*
 * Gives the collection score for reaching a quality step; GetNewConfig returns the first row
 * matching both quality and step, or null when none does.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 图鉴分：初始品质为 Quality 的英雄收集到第 Step 档品质时加的分
    /// </summary>
    public class UnitPictureConfig : IConfig
    {
        public int Id { get; set; }

        public int Quality { get; set; }

        public int Step { get; set; }

        public int Score { get; set; }
    }

    public class UnitPictureConfigCategory : ConfigCategory<UnitPictureConfigCategory, UnitPictureConfig>
    {
        public UnitPictureConfig GetNewConfig(int quality, int step) => this.Values.FirstOrDefault(c => c.Quality == quality && c.Step == step);
    }
}
