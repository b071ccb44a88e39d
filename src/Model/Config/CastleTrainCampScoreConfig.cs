/*
 * Holds the training camp wheel score chests and answers per-floor queries by filtering all rows
 * on each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 训练营转盘的积分宝箱：初级（Low）或超级转盘第 Storey 层的第 No 个宝箱，积分达到 Score 可领，领完 IsFinal 的宝箱进入下一层
    /// </summary>
    public class CastleTrainCampScoreConfig : IConfig
    {
        public int Id { get; set; }

        public bool Low { get; set; }

        public int Storey { get; set; }

        public int No { get; set; }

        public int Score { get; set; }

        public bool IsFinal { get; set; }

        public int[] Items { get; set; }

        /// <summary>
        /// Like the draw rows, this assumes Items holds at least an id and a count.
        /// </summary>
        public BonusInfo GetFirstBonus() => BonusInfo.Build(this.Items[0], this.Items[1]);
    }

    public class CastleTrainCampScoreConfigCategory : ConfigCategory<CastleTrainCampScoreConfigCategory, CastleTrainCampScoreConfig>
    {
        /// <summary>
        /// 一层的宝箱，按积分从低到高
        /// </summary>
        public List<CastleTrainCampScoreConfig> GetConfigs(int storey, bool low) => this.Values.Where(c => c.Low == low && c.Storey == storey).OrderBy(c => c.Score).ToList();

        /// <summary>
        /// Needs at least one row with the given Low flag, because LINQ Max throws on an empty
        /// sequence.
        /// </summary>
        public int GetMaxStorey(bool low) => this.Values.Where(c => c.Low == low).Max(c => c.Storey);
    }
}
