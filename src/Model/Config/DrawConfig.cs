/*
 * Per summon type config: quality weights, plus per-ten-thousand chances of the SSS, SS and
 * dimming tiers among orange results; the category uses only the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 各召唤类型（Id 为 DrawType）的品质权重，以及橙色结果中 SSS、SS、暗影档的万分比
    /// </summary>
    public class DrawConfig : IConfig
    {
        public int Id { get; set; }
        public int[] Qualities { get; set; }
        public int[] Props { get; set; }
        public int SSSProp { get; set; }
        public int SSProp { get; set; }
        public int DimmingProp { get; set; }
    }

    public class DrawConfigCategory : ConfigCategory<DrawConfigCategory, DrawConfig>
    {
    }
}
