/*
 * Holds four season counters. Clear resets every one of them to zero, so no partial progress from
 * earlier values is kept.
 */
namespace ETModel
{
    /// <summary>
    /// 神之陨落赛季的进度：赛季版本（开始时间）、已处理的状态、当前轮次中的子轮次与已匹配到的子轮次
    /// </summary>
    public class AreaGodFallProfile
    {
        public long Version { get; set; }

        public int State { get; set; }

        public int SubRound { get; set; }

        public int MatchRound { get; set; }

        public void Clear()
        {
            this.Version = 0;
            this.State = 0;
            this.SubRound = 0;
            this.MatchRound = 0;
        }
    }
}
