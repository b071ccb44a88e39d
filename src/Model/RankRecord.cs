/*
 * Plain IRankEntry holder. Rank is a stored value and is not computed from Score or Time here.
 */
namespace ETModel
{
    /// <summary>
    /// 排行记录：唯一标识、得分、上榜时间与排名
    /// </summary>
    public class RankRecord : IRankEntry
    {
        public string Guid { get; set; }

        public long Score { get; set; }

        /// <summary>
        /// 达到此得分的时间（秒），同分时早者在前
        /// </summary>
        public long Time { get; set; }

        public int Rank { get; set; }
    }
}
