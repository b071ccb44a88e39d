/*
 * Splits the training camp wheel cells into low and super wheels once loading ends, keeps each
 * list sorted by Id, and caches each wheel's total weight for weighted draws.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 训练营转盘（Low 为初级转盘，否则超级转盘）的格子：权重，奖励 Items 的第一项；大奖有保底抽数 Guard，IsBroadcast 的格子抽中时发跑马灯
    /// </summary>
    public class CastleTrainCampDrawConfig : IConfig
    {
        public int Id { get; set; }

        public bool Low { get; set; }

        public int Weight { get; set; }

        public bool IsGrandPrize { get; set; }

        public int Guard { get; set; }

        public bool IsBroadcast { get; set; }

        public int[] Items { get; set; }

        /// <summary>
        /// Reads Items[0] and Items[1] as id and count with no length check, so every row needs at
        /// least two entries.
        /// </summary>
        public BonusInfo GetFirstBonus() => BonusInfo.Build(this.Items[0], this.Items[1]);
    }

    public class CastleTrainCampDrawConfigCategory : ConfigCategory<CastleTrainCampDrawConfigCategory, CastleTrainCampDrawConfig>
    {
        private List<CastleTrainCampDrawConfig> m_Low;
        private List<CastleTrainCampDrawConfig> m_Hight;

        public int LowTotalWight { get; private set; }

        public int HightTotalWight { get; private set; }

        /// <summary>
        /// Returns the cached list built in EndInit, so it is null until loading has ended.
        /// </summary>
        public List<CastleTrainCampDrawConfig> GetConfig(bool low) => low ? this.m_Low : this.m_Hight;

        protected override void EndInit()
        {
            this.m_Low = this.Values.Where(c => c.Low).OrderBy(c => c.Id).ToList();
            this.m_Hight = this.Values.Where(c => !c.Low).OrderBy(c => c.Id).ToList();
            this.LowTotalWight = this.m_Low.Sum(c => c.Weight);
            this.HightTotalWight = this.m_Hight.Sum(c => c.Weight);
        }
    }
}
