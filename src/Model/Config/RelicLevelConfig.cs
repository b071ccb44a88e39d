/*
 * Per-relic, per-level energy settings: recovery period, capacity and consumption per use kind.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 遗物等级：能量每 Period 秒恢复 1 点，最多 Capacity；Consume[i] 为第 i 种使用的能量
    /// </summary>
    public class RelicLevelConfig : IConfig
    {
        public int Id { get; set; }

        public int Relic { get; set; }

        public int Level { get; set; }

        public int Period { get; set; }

        public int Capacity { get; set; }

        public int[] Consume { get; set; } = new int[0];

        /// <summary>
        /// An index past the end of Consume gives 0. The index must not be negative.
        /// </summary>
        public int GetConsume(int index) => index < this.Consume.Length ? this.Consume[index] : 0;
    }

    public class RelicLevelConfigCategory : ConfigCategory<RelicLevelConfigCategory, RelicLevelConfig>
    {
        /// <summary>
        /// Linear search that returns null when the relic has no row for that level.
        /// </summary>
        public RelicLevelConfig GetConfig(int relic, int level) => this.Values.FirstOrDefault(c => c.Relic == relic && c.Level == level);
    }
}
