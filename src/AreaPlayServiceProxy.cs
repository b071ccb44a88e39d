/*
 * Base for area-side play-service proxies, routing each call by scope. Messages for one dist or
 * for all dists go through PlayServiceSystem.RelayAsync, tagged with this proxy's Id. Area-level
 * messages are handled in this process by Invoke. Every rank operation forwards its arguments
 * unchanged to RankComponentSystem on the local RankComponent. Send variants return the reply;
 * Post variants start the same call as a coroutine and drop its result.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 区域服一侧的玩法服务代理：发给区组的消息经区域服转发给区组上同一服务的游戏服代理，
    /// 排行榜与游戏服共用本进程的 RankComponent
    /// </summary>
    public abstract class AreaPlayServiceProxy : APlayServiceProxy
    {
        /// <summary>
        /// A nonzero distId with skip 0 relays to that single dist. Id makes it reach the service
        /// with the same id there.
        /// </summary>
        public override ETTask<DData> SendDist(int distId, ushort msgId, DData args)
            => PlayServiceSystem.RelayAsync(distId, 0, Id, msgId, args);

        /// <summary>
        /// distId 0 plus skip relays to all dists. The reply's "result" entry is read as
        /// Dictionary&lt;int, DData&gt;, and the as-cast yields null if the entry has another type.
        /// </summary>
        public override async ETTask<Dictionary<int, DData>> SendDists(ushort msgId, DData args, int skip = 0)
            => (await PlayServiceSystem.RelayAsync(0, skip, Id, msgId, args)).Query("result") as Dictionary<int, DData>;

        /// <summary>
        /// Same relay as SendDist, started without awaiting.
        /// </summary>
        public override void PostDist(int distId, ushort msgId, DData args)
            => PlayServiceSystem.RelayAsync(distId, 0, Id, msgId, args).Coroutine();

        public override void PostDists(ushort msgId, DData args, int skip = 0)
            => PlayServiceSystem.RelayAsync(0, skip, Id, msgId, args).Coroutine();

        /// <summary>
        /// The area is this process, so area messages are invoked locally with no relay.
        /// </summary>
        public override ETTask<DData> SendArea(ushort msgId, DData args) => Invoke(msgId, args);

        public override void PostArea(ushort msgId, DData args) => Invoke(msgId, args).Coroutine();

        /// <summary>
        /// Rank overloads keep the parameter order of RankComponentSystem, only prepending the
        /// component. The list overload takes joinTimes before rankDate.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, subType, guid, score, rankDate, joinTime);
        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, subType, scores, rankDate, joinTime);
        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, subType, scores, rankDate, joinTime);
        public override ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0L)
            => RankComponentSystem.TryInsertAsync(RankComponent.Instance, type, subType, guids, scores, joinTimes, rankDate);
        public override ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryIncrementAsync(RankComponent.Instance, type, subType, guid, score, rankDate, joinTime);
        public override ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0L)
            => RankComponentSystem.DeleteAsync(RankComponent.Instance, type, subType, guid, rankDate);
        public override ETTask<bool> DropAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.DropAsync(RankComponent.Instance, type, subType, rankDate);
        public override ETTask<int> CountAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.CountAsync(RankComponent.Instance, type, subType, rankDate);
        public override ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0L)
            => RankComponentSystem.TruncateAsync(RankComponent.Instance, type, subType, capacity, rankDate);
        public override ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(RankComponent.Instance, type, subType, guid, rankDate, withMember);
        public override ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(RankComponent.Instance, type, subType, rank, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryRangeAsync(RankComponent.Instance, type, subType, from, count, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryByScoreAsync(RankComponent.Instance, type, subType, from, to, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAroundAsync(RankComponent.Instance, type, subType, guid, above, below, rankDate, withMember);
        /// <summary>
        /// rankDate, time and balanceType are passed through unchanged.
        /// </summary>
        public override ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0)
            => RankComponentSystem.BalanceRankAsync(RankComponent.Instance, type, subType, rankDate, time, balanceType);
    }
}
