/*
 * Keeps leaderboards in memory, one list per (type, subType, rankDate) key, each kept sorted by
 * Compare so that index plus one is the rank. All writes pass through Upsert, which removes a
 * record and reinserts it at its sorted place. Queries copy slices out through Export instead of
 * returning live records. Balancing trims late entries and adds the key to Balanced; after that,
 * Upsert refuses writes until DropAsync clears the key. The CMD handlers map request fields onto
 * these calls.
 */
using ETModel;
using Newtonsoft.Json;
using MongoDB.Driver;

namespace ETHotfix
{
    [ObjectSystem]
    public class RankComponentAwakeSystem : AwakeSystem<RankComponent>
    {
        public override void Awake(RankComponent self)
        {
            RankComponentSystem.Awake(self);
        }
    }
    [ObjectSystem]
    public class RankComponentLoadSystem : LoadSystem<RankComponent>
    {
        public override void Load(RankComponent self)
        {
            RankComponentSystem.Load(self);
        }
    }
}

namespace ETHotfix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class RankComponentSystem
    {
        public static void Awake(RankComponent self)
        {
            // Empties both collections, so a newly awoken component holds no boards and no frozen
            // keys.
            self.Boards.Clear();
            self.Balanced.Clear();
        }

        /// <summary>
        /// 重载后按当前规则重新排序各榜
        /// </summary>
        public static void Load(RankComponent self)
        {
            foreach (List<RankRecord> board in self.Boards.Values)
            {
                board.Sort(Compare);
            }
        }

        /// <summary>
        /// 得分高者在前，同分时先上榜者在前
        /// </summary>
        private static int Compare(RankRecord a, RankRecord b)
        {
            // Negative means a sorts first. For scores 90 and 70, 70.CompareTo(90) is -1, so 90
            // leads; at equal scores the smaller Time leads.
            int c = b.Score.CompareTo(a.Score);
            return c != 0 ? c : a.Time.CompareTo(b.Time);
        }

        private static List<RankRecord> GetBoard(RankComponent self, int type, int subType, long rankDate, bool create)
        {
            // With create false a missing board comes back null, and every caller handles that;
            // with create true an empty list is stored under the key.
            if (!self.Boards.TryGetValue((type, subType, rankDate), out List<RankRecord> board) && create)
            {
                self.Boards[(type, subType, rankDate)] = board = new List<RankRecord>();
            }
            return board;
        }

        /// <summary>
        /// 写入一条得分（已在榜则更新），按排序放到位置；已结算的榜不接受写入
        /// </summary>
        private static RankRecord Upsert(RankComponent self, int type, int subType, string guid, long score, long rankDate, long joinTime, bool increment)
        {
            // Empty guids and frozen boards give null, which the insert overloads report as false
            // and TryIncrementAsync as 0.
            if (string.IsNullOrEmpty(guid) || self.Balanced.Contains((type, subType, rankDate)))
            {
                return null;
            }
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, true);
            RankRecord record = board.Find(r => r.Guid == guid);
            if (record != null)
            {
                long value = increment ? record.Score + score : score;
                // An unchanged score returns the record as is, keeping its position and earlier
                // Time, so an increment of 0 never moves a player behind ties.
                if (value == record.Score)
                {
                    return record;
                }
                // The record comes out before its score changes, so the search below runs over a
                // list that is still sorted.
                board.Remove(record);
                record.Score = value;
            }
            else
            {
                record = new RankRecord { Guid = guid, Score = score };
            }
            // Time is refreshed on every accepted change, so a changed score ranks after existing
            // equal scores unless joinTime supplies an earlier value.
            record.Time = joinTime > 0 ? joinTime : DateMgr.Game.Now;
            // Inserts before the first record it outranks, or appends. With scores 100, 80, 80, a
            // new 80 with a later Time outranks none of them and goes to index 3.
            int index = board.FindIndex(r => Compare(record, r) < 0);
            board.Insert(index < 0 ? board.Count : index, record);
            return record;
        }

        /// <summary>
        /// 排行功能（解锁 11 本服、12 跨服）解锁时，角色以当前最高战力进入该功能的排行榜
        /// </summary>
        public static void TryUnlock(this RankComponent self, Role role, int unlockKind)
        {
            TryInsertAsync(self, unlockKind, 0, role.Guid, role.MaxPower).Coroutine();
        }

        public static async ETTask<bool> TryInsertAsync(RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            // Contains no await, so it completes synchronously; false means Upsert refused the
            // write.
            return Upsert(self, type, subType, guid, score, rankDate, joinTime, false) != null;
        }

        public static async ETTask<bool> TryInsertAsync(RankComponent self, int type, int subType, Dictionary<string, int> scores, long rankDate = 0, long joinTime = 0)
        {
            // Starts true and ANDs in each result without stopping, so every pair is attempted and
            // a single refusal makes the call false; an empty dictionary returns true.
            bool result = true;
            foreach (KeyValuePair<string, int> pair in scores)
            {
                result &= Upsert(self, type, subType, pair.Key, pair.Value, rankDate, joinTime, false) != null;
            }
            return result;
        }

        public static async ETTask<bool> TryInsertAsync(RankComponent self, int type, int subType, Dictionary<string, long> scores, long rankDate = 0, long joinTime = 0)
        {
            bool result = true;
            foreach (KeyValuePair<string, long> pair in scores)
            {
                result &= Upsert(self, type, subType, pair.Key, pair.Value, rankDate, joinTime, false) != null;
            }
            return result;
        }

        public static async ETTask<bool> TryInsertAsync(RankComponent self, int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0)
        {
            bool result = true;
            // Guids and scores are matched by index. When joinTimes is null, each record gets the
            // current time.
            for (int i = 0; i < guids.Count; i++)
            {
                result &= Upsert(self, type, subType, guids[i], scores[i], rankDate, joinTimes?[i] ?? 0, false) != null;
            }
            return result;
        }

        /// <summary>
        /// 增加得分，返回新得分（榜已结算时返回 0）
        /// </summary>
        public static async ETTask<long> TryIncrementAsync(RankComponent self, int type, int subType, string guid, long score, long rankDate = 0, long joinTime = 0)
        {
            return Upsert(self, type, subType, guid, score, rankDate, joinTime, true)?.Score ?? 0;
        }

        public static async ETTask<bool> DeleteAsync(RankComponent self, int type, int subType, string guid, long rankDate = 0)
        {
            // A missing board makes the lifted comparison false, so deleting from an absent board
            // reports false.
            return GetBoard(self, type, subType, rankDate, false)?.RemoveAll(r => r.Guid == guid) > 0;
        }

        public static async ETTask<bool> DropAsync(RankComponent self, int type, int subType, long rankDate = 0)
        {
            // Clears the frozen mark as well, so later writes under this key start a fresh
            // writable board; the result only says whether a board existed.
            self.Balanced.Remove((type, subType, rankDate));
            return self.Boards.Remove((type, subType, rankDate));
        }

        public static async ETTask<int> CountAsync(RankComponent self, int type, int subType, long rankDate = 0)
        {
            return GetBoard(self, type, subType, rankDate, false)?.Count ?? 0;
        }

        /// <summary>
        /// 只保留前 capacity 名，返回删去的数量
        /// </summary>
        public static async ETTask<int> TruncateAsync(RankComponent self, int type, int subType, int capacity, long rankDate = 0)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false);
            if (board == null || board.Count <= capacity)
            {
                return 0;
            }
            // A negative capacity counts as 0 and clears the board. For example, 10 records with
            // capacity 3 drops the last 7 and returns 7.
            int removed = board.Count - Math.Max(capacity, 0);
            board.RemoveRange(board.Count - removed, removed);
            return removed;
        }

        public static async ETTask<IRankEntry> QueryAsync(RankComponent self, int type, int subType, string guid, long rankDate = 0, bool withMember = false)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false);
            // A missing board and a missing guid both give -1, and so null.
            int index = board?.FindIndex(r => r.Guid == guid) ?? -1;
            return index < 0 ? null : (await Export(board, index, 1, withMember))[0];
        }

        public static async ETTask<IRankEntry> QueryAsync(RankComponent self, int type, int subType, int rank, long rankDate = 0, bool withMember = false)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false);
            if (board == null || rank < 1 || rank > board.Count)
            {
                return null;
            }
            // rank is 1-based, hence rank - 1 as the index.
            return (await Export(board, rank - 1, 1, withMember))[0];
        }

        /// <summary>
        /// 从第 from 名起的 count 条
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(RankComponent self, int type, int subType, int from, int count, long rankDate = 0, bool withMember = false)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false) ?? new List<RankRecord>();
            // from is 1-based, and values below 1 start at the top. count is clipped to what
            // remains: 5 records, from 4, count 10 gives ranks 4 and 5. A from past the end gives
            // a negative count, which Export turns into an empty result.
            int start = Math.Max(from, 1) - 1;
            return await Export(board, start, Math.Min(count, board.Count - start), withMember);
        }

        /// <summary>
        /// 得分在 from 与 to 之间（含）的记录
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(RankComponent self, int type, int subType, long from, long to, long rankDate = 0, bool withMember = false)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false) ?? new List<RankRecord>();
            long min = Math.Min(from, to), max = Math.Max(from, to);
            // Relies on descending order: start is the first score not above max, and end is the
            // last score not below min. Scores 100, 80, 60, 40 with bounds 90 and 50 give indexes
            // 1 to 2. Scores 100, 40 with the same bounds give start 1 and end 0, so the count is
            // 0 and nothing is returned.
            int start = board.FindIndex(r => r.Score <= max);
            int end = board.FindLastIndex(r => r.Score >= min);
            return await Export(board, start < 0 ? 0 : start, start < 0 ? 0 : end - start + 1, withMember);
        }

        /// <summary>
        /// guid 的排名之上 above 名、之下 below 名（含自己）；不在榜上时为空
        /// </summary>
        public static async ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(RankComponent self, int type, int subType, string guid, int above, int below, long rankDate = 0, bool withMember = false)
        {
            List<RankRecord> board = GetBoard(self, type, subType, rankDate, false) ?? new List<RankRecord>();
            int index = board.FindIndex(r => r.Guid == guid);
            // A guid not on the board gets an empty sequence through a zero count.
            if (index < 0)
            {
                return await Export(board, 0, 0, withMember);
            }
            // Clamps both edges. Index 5 with above 2 and below 3 on 20 records gives start 3 and
            // count 6, which is ranks 4 through 9.
            int start = Math.Max(index - above, 0);
            return await Export(board, start, Math.Min(index + below, board.Count - 1) - start + 1, withMember);
        }

        /// <summary>
        /// 结算：去掉基准时间之后才上榜的记录，榜单定格，不再接受写入
        /// </summary>
        public static async ETTask BalanceRankAsync(RankComponent self, int type, int subType, long rankDate, long time, int balanceType = 0)
        {
            // Drops records whose Time is after the base time. The key is frozen even when no
            // board exists, so later writes to it are refused until DropAsync.
            GetBoard(self, type, subType, rankDate, false)?.RemoveAll(r => r.Time > time);
            self.Balanced.Add((type, subType, rankDate));
            Log.Event($"排行榜结算 {type}/{subType}/{rankDate} 基准时间{time} 类型{balanceType}");
        }

        /// <summary>
        /// 复制出排名记录（RankRecord[]，带上榜者信息时为 RankMember[]）
        /// </summary>
        private static async ETTask<RankRecord[]> Export(List<RankRecord> board, int start, int count, bool withMember)
        {
            // Negative counts from the callers' arithmetic become 0, giving an empty array.
            count = Math.Max(count, 0);
            // With withMember set, the RankMember copies get name and power from the figure fields
            // "n" and "p", with one awaited lookup per record, in order.
            RankRecord[] result = withMember ? new RankMember[count] : new RankRecord[count];
            for (int i = 0; i < count; i++)
            {
                RankRecord r = board[start + i];
                RankRecord copy = withMember ? new RankMember() : new RankRecord();
                copy.Guid = r.Guid;
                copy.Score = r.Score;
                copy.Time = r.Time;
                // Returns copies, so callers cannot rescore or reorder the live list; Rank is the
                // 1-based position.
                copy.Rank = start + i + 1;
                if (copy is RankMember member)
                {
                    DData figure = await Api.Figure.GetAsync(r.Guid);
                    member.Name = figure.QueryString("n");
                    member.Power = figure.QueryLong("p");
                }
                result[i] = copy;
            }
            return result;
        }

        public static async ETTask<DData> CMD_AS2G_RANK_BALANCE(RankComponent self, DData args)
        {
            await BalanceRankAsync(self, args.QueryInt("type"), args.QueryInt("subType"), args.QueryLong("date"), args.QueryLong("time"), args.QueryInt("balanceType"));
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 结算本区组的榜（子类型为区组号）
        /// </summary>
        public static async ETTask<DData> CMD_AS2G_RANK_BALANCE_DIST(RankComponent self, DData args)
        {
            await BalanceRankAsync(self, args.QueryInt("type"), App.DistId, args.QueryLong("date"), args.QueryLong("time"), args.QueryInt("balanceType"));
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_AS2G_RANK_INSERT(RankComponent self, DData args)
        {
            // The date and time fields become rankDate and joinTime; a refused write answers with
            // the Rank_Insert_Fail error.
            bool ok = await TryInsertAsync(self, args.QueryInt("type"), args.QueryInt("subType"), args.QueryString("guid"), args.QueryLong("score"), args.QueryLong("date"), args.QueryLong("time"));
            return ok ? ResponseUtil.Success : ResponseUtil.CommonError("Rank_Insert_Fail");
        }

        public static async ETTask<DData> CMD_AS2G_RANK_BATCH_INSERT(RankComponent self, DData args)
        {
            // Uses the IList overload, so guids, scores and times are matched by index. One
            // refusal fails the whole reply, while the other writes stay in place.
            bool ok = await TryInsertAsync(self, args.QueryInt("type"), args.QueryInt("subType"), args.QueryStringList("guids"), args.QueryIntList("scores"), args.QueryIntList("times"), args.QueryLong("date"));
            return ok ? ResponseUtil.Success : ResponseUtil.CommonError("Rank_Insert_Fail");
        }
    }
}
