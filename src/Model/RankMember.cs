/*
 * Extends RankRecord with a display name and a power value.
 */
namespace ETModel
{
    /// <summary>
    /// 带上榜者信息的排行记录
    /// </summary>
    public class RankMember : RankRecord
    {
        public string Name { get; set; }

        public long Power { get; set; }
    }
}
