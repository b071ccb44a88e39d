/*
 * Holds the current legion war season's start and end times as plain integers.
 */
namespace ETModel
{
    /// <summary>
    /// 军团战的赛季时间
    /// </summary>
    public class LegionWarComponent : SingleComponent<LegionWarComponent>
    {
        public int StartTime { get; set; }

        public int EndTime { get; set; }
    }
}
