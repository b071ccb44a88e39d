/*
 * Summon pool rows gated by server age and an optional time window, with a query for the pool
 * currently in effect.
 */
namespace ETModel
{
    /// <summary>
    /// 遗物召唤池：开服第 Day 天起，在 [StartTime, EndTime) 内开放（0 为不限）
    /// </summary>
    public class RemnantPoolConfig : IConfig
    {
        public int Id { get; set; }
        public int Day { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }

    public class RemnantPoolConfigCategory : ConfigCategory<RemnantPoolConfigCategory, RemnantPoolConfig>
    {
        /// <summary>
        /// 当前开放的池中开服天数要求最高的一个
        /// </summary>
        public RemnantPoolConfig GetPoolConfig(int serverDay, int now)
        {
            RemnantPoolConfig result = null;
            foreach (RemnantPoolConfig config in this.Values)
            {
                // A pool is skipped when the server day is below Day or now falls outside
                // [StartTime, EndTime). A value of 0 disables either bound.
                if (config.Day > serverDay || (config.StartTime > 0 && now < config.StartTime) || (config.EndTime > 0 && now >= config.EndTime))
                {
                    continue;
                }
                // Among open pools the highest Day wins, and ties keep the first one met. Open
                // pools with Day 1 and Day 7 on server day 10 give the Day 7 pool. The result is
                // null when none is open.
                if (result == null || config.Day > result.Day)
                {
                    result = config;
                }
            }
            return result;
        }
    }
}
