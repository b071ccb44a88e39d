/*
 * Config rows for God Fall match-count rewards, with two task type constants and a helper that
 * turns the flat bonus array into BonusInfo objects.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 神之陨落的场次奖励：本季战斗（TaskTypeBattle）或胜利（TaskTypeWin）场数达到 NeedValue 可领 Bonus（道具 id, 数量 对）
    /// </summary>
    public class GodFallDailyTaskConfig : IConfig
    {
        public const int TaskTypeBattle = 0;

        public const int TaskTypeWin = 1;

        public int Id { get; set; }

        public int TaskType { get; set; }

        public int NeedValue { get; set; }

        public int[] Bonus { get; set; }

        /// <summary>
        /// Leaves the pairing of the flat id and count array to BonusInfo.BuildList.
        /// </summary>
        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Bonus);
    }

    public class GodFallDailyTaskConfigCategory : ConfigCategory<GodFallDailyTaskConfigCategory, GodFallDailyTaskConfig>
    {
    }
}
