/*
 * For each awakening level, lists the items, counts and same-name heroes an upgrade costs, plus
 * the rollback stones; the category reads the stone count by level.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄觉醒：Id 为觉醒等级，升到该级消耗的道具与同名英雄；BackStone 为从该级回退要的回退石（道具 1263）
    /// </summary>
    public class UnitAwakenConfig : IConfig
    {
        public int Id { get; set; }

        public int Item1 { get; set; }

        public int ItemValue1 { get; set; }

        public int Item2 { get; set; }

        public int ItemValue2 { get; set; }

        public int Item3 { get; set; }

        public int ItemValue3 { get; set; }

        public int Item4 { get; set; }

        public int ItemValue4 { get; set; }

        public int NeedHero { get; set; }

        public int HeroQuality { get; set; }

        public int BackStone { get; set; }
    }

    public class UnitAwakenConfigCategory : ConfigCategory<UnitAwakenConfigCategory, UnitAwakenConfig>
    {
        /// <summary>
        /// An awakening level without a row costs 0 stones.
        /// </summary>
        public int GetBackStone(int awaken) => this.Get(awaken)?.BackStone ?? 0;
    }
}
