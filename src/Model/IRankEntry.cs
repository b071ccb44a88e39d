namespace ETModel
{
    /// <summary>
    /// 排行榜上的一条数据
    /// </summary>
    public interface IRankEntry
    {
        string Guid { get; }

        long Score { get; }

        /// <summary>
        /// 排名，第 1 名为 1
        /// </summary>
        int Rank { get; }
    }
}
