/*
 * Static shortcuts over the process-wide RankComponent. TryInsertAsync, DeleteAsync and DropAsync
 * fix subType to 0, while TryIncrementAsync, Drop and the query methods take it explicitly.
 * rankDate defaults to 0 throughout.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 排行榜（本进程的 RankComponent，子类型 0 为默认）
    /// </summary>
    public static class Rank
    {
        public static ETTask<bool> TryInsertAsync(int type, string guid, long score, long rankDate = 0)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, 0, guid, score, rankDate);

        /// <summary>
        /// Uses role.Guid and leaves rankDate at its default.
        /// </summary>
        public static ETTask<bool> TryInsertAsync(Role role, int type, long score)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, 0, role.Guid, score);

        public static ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0)
            => RankComponentSystem.TryIncrementAsync(RankComponent.Instance, type, subType, guid, score, rankDate);

        public static ETTask<bool> DeleteAsync(int type, string guid, long rankDate = 0)
            => RankComponentSystem.DeleteAsync(RankComponent.Instance, type, 0, guid, rankDate);

        public static ETTask<bool> DropAsync(int type, long rankDate = 0)
            => RankComponentSystem.DropAsync(RankComponent.Instance, type, 0, rankDate);

        /// <summary>
        /// Starts the drop without waiting and returns no result.
        /// </summary>
        public static void Drop(int type, int subType, long rankDate = 0)
            => RankComponentSystem.DropAsync(RankComponent.Instance, type, subType, rankDate).Coroutine();

        /// <summary>
        /// Range query without members, cast to RankRecord[]; QueryMembersAsync passes true and
        /// casts to RankMember[].
        /// </summary>
        public static async ETTask<RankRecord[]> QueryRecordsAsync(int type, int subType, int from, int count, long rankDate = 0)
            => (RankRecord[])await RankComponentSystem.QueryRangeAsync(RankComponent.Instance, type, subType, from, count, rankDate);

        public static async ETTask<RankMember[]> QueryMembersAsync(int type, int subType, int from, int count, long rankDate = 0)
            => (RankMember[])await RankComponentSystem.QueryRangeAsync(RankComponent.Instance, type, subType, from, count, rankDate, true);

        public static ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0)
            => RankComponentSystem.QueryAroundAsync(RankComponent.Instance, type, subType, guid, above, below, rankDate);
    }
}
