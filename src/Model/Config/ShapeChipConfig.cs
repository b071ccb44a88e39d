/*
 * Shape chip rows keyed by quality. Each gives the number of chips needed to compose one full
 * blueprint.
 */
namespace ETModel
{
    /// <summary>
    /// 形态图纸碎片：Id 为品质，ComposeNum 片合成一张完整图纸
    /// </summary>
    public class ShapeChipConfig : IConfig
    {
        public int Id { get; set; }

        public int ComposeNum { get; set; }

        public int GetComposeNum() => this.ComposeNum;
    }

    public class ShapeChipConfigCategory : ConfigCategory<ShapeChipConfigCategory, ShapeChipConfig>
    {
        /// <summary>
        /// 这么多碎片够合成一张该品质的完整图纸
        /// </summary>
        public static bool CheckFullShape(int amount, Quality quality)
        {
            // Reads the row whose Id is the quality value, so a quality without a row reports
            // false. With ComposeNum 50, an amount of 50 gives true and 49 gives false.
            ShapeChipConfig config = Instance.Get((int)quality);
            return config != null && amount >= config.ComposeNum;
        }
    }
}
