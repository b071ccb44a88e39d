/*
 * Describes what rolling a hero back from a quality returns. GetConfig prefers a row for that
 * specific unit and falls back to the UnitId 0 row for the same quality, returning null if neither
 * exists.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 英雄品质回退：返还的尘（道具 1239）、本体（品质, 数量 成对）、本族与通用的品质材料；UnitId 为 0 的行适用于所有英雄
    /// </summary>
    public class UnitRollbackConfig : IConfig
    {
        public int Id { get; set; }

        public int UnitId { get; set; }

        public int Quality { get; set; }

        public int CostItem { get; set; }

        public int RollbackCost { get; set; }

        public int Dust { get; set; }

        /// <summary>
        /// Self, Race and Any start as empty arrays, so a row that omits them returns nothing from
        /// those lists.
        /// </summary>
        public int[] Self { get; set; } = new int[0];

        public int[] Race { get; set; } = new int[0];

        public int[] Any { get; set; } = new int[0];

        public bool RecordAny { get; set; }
    }

    public class UnitRollbackConfigCategory : ConfigCategory<UnitRollbackConfigCategory, UnitRollbackConfig>
    {
        public UnitRollbackConfig GetConfig(int unitId, int quality)
        {
            return this.Values.FirstOrDefault(c => c.UnitId == unitId && c.Quality == quality)
                    ?? this.Values.FirstOrDefault(c => c.UnitId == 0 && c.Quality == quality);
        }
    }
}
