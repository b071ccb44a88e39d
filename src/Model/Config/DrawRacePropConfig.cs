/*
 * Holds per-race summon chances in ten-thousandths, along with guarantee weights and chip counts;
 * GetTotalProp adds up the tier chances so one roll can be checked or scaled against them.
 */
namespace ETModel
{
    /// <summary>
    /// 阵营召唤的各档概率（万分比，一次随机按顺序落档）；GuardProp 为保底时英雄与材料的权重
    /// </summary>
    public class DrawRacePropConfig : IConfig
    {
        public int Id { get; set; }
        public int DimmingProp { get; set; }
        public int SSSOrangeHeroProp { get; set; }
        public int DynamicTimes { get; set; }
        public int[] GuardProp { get; set; }
        public int SSOrangeHeroProp { get; set; }
        public int OrangeHeroProp { get; set; }
        public int QualityItemProp { get; set; }
        public int OrangeChipProp { get; set; }
        public int OrangeChipCount { get; set; }
        public int PurpleHeroProp { get; set; }
        public int PurpleChipProp { get; set; }
        public int PurpleChipCount { get; set; }

        /// <summary>
        /// Adds only the eight tier chances; DynamicTimes, GuardProp and the two chip counts are
        /// not chances and stay out. Example: 100+50+200+1000+2000+1650+3000+2000 gives 10000, a
        /// full range for one roll.
        /// </summary>
        public int GetTotalProp()
        {
            return this.DimmingProp + this.SSSOrangeHeroProp + this.SSOrangeHeroProp + this.OrangeHeroProp + this.QualityItemProp
                + this.OrangeChipProp + this.PurpleHeroProp + this.PurpleChipProp;
        }
    }

    public class DrawRacePropConfigCategory : ConfigCategory<DrawRacePropConfigCategory, DrawRacePropConfig>
    {
    }
}
