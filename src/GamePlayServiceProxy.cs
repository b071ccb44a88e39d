/*
 * Base proxy for area play services that links a game server to the area server. Rank calls go
 * unchanged to RankComponentSystem, using the RankComponent instance from SingleComponent. Methods
 * tagged ServerCommand route incoming inter-server messages to the player, mail, log-record,
 * friend and rank systems. Outgoing traffic goes through the session for the area server's inner
 * IP and port: SendArea and PostArea address the area service directly, while the dist variants
 * wrap the payload in relay envelopes that carry a target dist id and a skip value. Send variants
 * await a reply and turn failures into error DData; Post variants send and return without a reply.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public class GamePlayServiceProxy : APlayServiceProxy
    {
        /// <summary>
        /// Each rank override passes its arguments straight through, in the same order, to the
        /// matching RankComponentSystem method with the shared RankComponent first. Default zeros
        /// for rankDate and joinTime are forwarded as they are, so whatever 0 means is decided in
        /// RankComponentSystem.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, score, rankDate, joinTime);
        /// <summary>
        /// The two dictionary overloads take string-keyed score maps, as int or long, so several
        /// members can be inserted in one call.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, int> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, scores, rankDate, joinTime);
        public override ETTask<bool> TryInsertAsync(int type, int subType, Dictionary<string, long> scores, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, scores, rankDate, joinTime);
        /// <summary>
        /// Parallel-list overload: guids, scores and optional joinTimes arrive as separate lists,
        /// and here rankDate comes after joinTimes, unlike the other overloads.
        /// </summary>
        public override ETTask<bool> TryInsertAsync(int type, int subType, IList<string> guids, IList<int> scores, IList<int> joinTimes = null, long rankDate = 0L)
            => RankComponentSystem.TryInsertAsync(SingleComponent<RankComponent>.Instance, type, subType, guids, scores, joinTimes, rankDate);

        /// <summary>
        /// Unlike the insert overloads, this yields the long produced by RankComponentSystem rather
        /// than a bool.
        /// </summary>
        public override ETTask<long> TryIncrementAsync(int type, int subType, string guid, long score, long rankDate = 0L, long joinTime = 0L)
            => RankComponentSystem.TryIncrementAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, score, rankDate, joinTime);

        public override ETTask<bool> DeleteAsync(int type, int subType, string guid, long rankDate = 0L)
            => RankComponentSystem.DeleteAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, rankDate);
        /// <summary>
        /// DropAsync takes no guid, so it addresses the whole ranking picked by type, subType and
        /// rankDate, whereas DeleteAsync removes a single guid.
        /// </summary>
        public override ETTask<bool> DropAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.DropAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate);

        public override ETTask<int> CountAsync(int type, int subType, long rankDate = 0L)
            => RankComponentSystem.CountAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate);
        public override ETTask<int> TruncateAsync(int type, int subType, int capacity, long rankDate = 0L)
            => RankComponentSystem.TruncateAsync(SingleComponent<RankComponent>.Instance, type, subType, capacity, rankDate);

        /// <summary>
        /// One entry is selected either by guid or, in the next overload, by rank position;
        /// withMember is only forwarded.
        /// </summary>
        public override ETTask<IRankEntry> QueryAsync(int type, int subType, string guid, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, rankDate, withMember);
        public override ETTask<IRankEntry> QueryAsync(int type, int subType, int rank, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAsync(SingleComponent<RankComponent>.Instance, type, subType, rank, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryRangeAsync(int type, int subType, int from, int count, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryRangeAsync(SingleComponent<RankComponent>.Instance, type, subType, from, count, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryByScoreAsync(int type, int subType, long from, long to, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryByScoreAsync(SingleComponent<RankComponent>.Instance, type, subType, from, to, rankDate, withMember);
        public override ETTask<IEnumerable<IRankEntry>> QueryAroundAsync(int type, int subType, string guid, int above, int below, long rankDate = 0L, bool withMember = false)
            => RankComponentSystem.QueryAroundAsync(SingleComponent<RankComponent>.Instance, type, subType, guid, above, below, rankDate, withMember);

        /// <summary>
        /// Returns a plain ETTask; balanceType defaults to 0 and is passed on unchanged.
        /// </summary>
        public override ETTask BalanceRankAsync(int type, int subType, long rankDate, long time, int balanceType = 0)
            => RankComponentSystem.BalanceRankAsync(SingleComponent<RankComponent>.Instance, type, subType, rankDate, time, balanceType);

        /// <summary>
        /// MSG_ handlers await their component system and then reply with Success, discarding
        /// anything it produced.
        /// </summary>
        [ServerCommand((ushort)GameMessage.G2G_PLAYER_PUSH)]
        public async ETTask<DData> MSG_G2G_PLAYER_PUSH(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_PLAYER_PUSH(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_SEND_MAIL)]
        public async ETTask<DData> MSG_G2G_SEND_MAIL(DData args)
        {
            // Mail is the only handler here that resolves its component through SingleEntity
            // instead of SingleComponent.
            await MailComponentSystem.MSG_G2G_SEND_MAIL(SingleEntity<MailComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_ROLE_MESSAGE)]
        public async ETTask<DData> MSG_G2G_ROLE_MESSAGE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_MESSAGE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_ROLE_NOTICE)]
        public async ETTask<DData> MSG_G2G_ROLE_NOTICE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_NOTICE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_ROLE_CONFIRM)]
        public async ETTask<DData> MSG_G2G_ROLE_CONFIRM(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_CONFIRM(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_ROLE_OPTION)]
        public async ETTask<DData> MSG_G2G_ROLE_OPTION(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_ROLE_OPTION(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_LOG_RECORD)]
        public async ETTask<DData> MSG_G2G_LOG_RECORD(DData args)
        {
            await LogRecordComponentSystem.MSG_G2G_LOG_RECORD(SingleComponent<LogRecordComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_CLEAR_LOG_RECORD)]
        public async ETTask<DData> MSG_G2G_CLEAR_LOG_RECORD(DData args)
        {
            await LogRecordComponentSystem.MSG_G2G_CLEAR_LOG_RECORD(SingleComponent<LogRecordComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_HORN_ROLE)]
        public async ETTask<DData> MSG_G2G_HORN_ROLE(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_HORN_ROLE(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
    
        [ServerCommand((ushort)GameMessage.G2G_HORN_SERVER)]
        public async ETTask<DData> MSG_G2G_HORN_SERVER(DData args)
        {
            await PlayerComponentSystem.MSG_G2G_HORN_SERVER(SingleComponent<PlayerComponent>.Instance, args);
            return Success;
        }
        
        /// <summary>
        /// From here the CMD_ handlers return the component system's task directly, so the caller
        /// gets whatever DData that system builds, errors included.
        /// </summary>
        [ServerCommand((ushort)GameMessage.G2G_ROLE_TEAM)]
        public ETTask<DData> CMD_G2G_ROLE_TEAM(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_TEAM(SingleComponent<PlayerComponent>.Instance, args);
        
        [ServerCommand((ushort)GameMessage.G2G_ROLE_TEAM_POWER)]
        public ETTask<DData> CMD_G2G_ROLE_TEAM_POWER(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_TEAM_POWER(SingleComponent<PlayerComponent>.Instance, args);

        [ServerCommand((ushort)GameMessage.G2G_QUERY_PALYER)]
        public ETTask<DData> CMD_G2G_QUERY_PALYER(DData args)
            => PlayerComponentSystem.CMD_G2G_QUERY_PALYER(SingleComponent<PlayerComponent>.Instance, args);
        
        [ServerCommand((ushort)GameMessage.G2G_ROLE_ATTRIB)]
        public ETTask<DData> CMD_G2G_ROLE_ATTRIB(DData args)
            => PlayerComponentSystem.CMD_G2G_ROLE_ATTRIB(SingleComponent<PlayerComponent>.Instance, args);
        
        [ServerCommand((ushort)GameMessage.G2G_FRIEND_DUEL)]
        public ETTask<DData> CMD_G2G_FRIEND_DUEL(DData args)
            => FriendComponentSystem.CMD_G2G_FRIEND_DUEL(SingleComponent<FriendComponent>.Instance, args);
        
        /// <summary>
        /// The AS2G rank commands hand their raw args to RankComponentSystem, which does all
        /// parsing and replies.
        /// </summary>
        [ServerCommand((ushort)GameMessage.AS2G_RANK_BALANCE)]
        public ETTask<DData> CMD_AS2G_RANK_BALANCE(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BALANCE(SingleComponent<RankComponent>.Instance, args);
        
        
        [ServerCommand((ushort)GameMessage.AS2G_RANK_BALANCE_DIST)]
        public ETTask<DData> CMD_AS2G_RANK_BALANCE_DIST(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BALANCE_DIST(SingleComponent<RankComponent>.Instance, args);

        [ServerCommand((ushort)GameMessage.AS2G_RANK_INSERT)]
        public ETTask<DData> CMD_AS2G_RANK_INSERT(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_INSERT(SingleComponent<RankComponent>.Instance, args);

        [ServerCommand((ushort)GameMessage.AS2G_RANK_BATCH_INSERT)]
        public ETTask<DData> CMD_AS2G_RANK_BATCH_INSERT(DData args)
            => RankComponentSystem.CMD_AS2G_RANK_BATCH_INSERT(SingleComponent<RankComponent>.Instance, args);
        
        [ServerCommand((ushort)GameMessage.AS2G_PUSHNOTIFACTION)]
        public async ETTask<DData> CMD_AS2G_PUSHNOTIFACTION(DData args)
        {
            // guid, title and content fall back to null when the key is missing from args.
            var guid = args.QueryString("guid", null);
            var title = args.QueryString("title", null);
            var content = args.QueryString("content", null);
            // The device token is read from the USER Redis hash whose key is built from guid and
            // "sp", field "fbt".
            var deviceToken = await Redis.USER.GetHashAsync(RedisConst.GenerateKey(guid, "sp"), "fbt");
            // With no token the command still answers Success, so the reply does not show whether
            // a push was made.
            if (string.IsNullOrEmpty(deviceToken))
            {
                return ResponseUtil.Success;
            }
            // The push call is not awaited, and any result it has is not inspected.
            PushNotificationSystem.PushNotification(SingleComponent<PushNotificationComponent>.Instance, deviceToken, title, content);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Makes an RPC to the area server tagged with this proxy's service Id and the message id,
        /// with args serialised to bytes. A reply whose Error is not ERR_Success becomes
        /// CommonError("Server_Error"); otherwise the reply's Data bytes are decoded back into
        /// DData.
        /// </summary>
        public override async ETTask<DData> SendArea(ushort msgId, DData args)
        {
            Tracer.Area.Trace("Game service({0}) send area command({1}), with args: {2}", Id, GetInvokerName(msgId), args);
            try
            {
                var response = await App.GetSession(Config.Area.InnerIPPort).Call(new AreaServiceRequest { Service = Id, MsgId = msgId, Data = args.ToBytes() });
                if (response.Error != ErrorCode.ERR_Success) return ResponseUtil.CommonError("Server_Error");
                return DData.FromBytes(((InnerResponse)response).Data);
            }
            catch (RpcException e)
            {
                Log.Warning($"Send {GetInvokerName(msgId)} error:\n {e}");
                // RPC error codes above 100000 map to "Server_Error", and all others, for example
                // 5 or exactly 100000, map to "Server_Connect_Fail".
                return ResponseUtil.CommonError(e.Error > 100000 ? "Server_Error" : "Server_Connect_Fail");
            }
            catch (System.Exception e)
            {
                // Any other exception is logged as an error instead of a warning and reported as
                // Server_Error, so callers get a DData instead of an exception.
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// Counterpart of SendArea that sends an AreaServiceMessage over the same session without
        /// waiting for or reading a reply.
        /// </summary>
        public override void PostArea(ushort msgId, DData args)
        {
            Tracer.Area.Trace("Game service({0}) post area message({1}), with args: {2}", Id, GetInvokerName(msgId), args);
            App.GetSession(Config.Area.InnerIPPort).Send(new AreaServiceMessage { Service = Id, MsgId = msgId, Data = args.ToBytes() });
        }

        /// <summary>
        /// Dists that Config does not list as joined are refused with "Server_Join_Area_Error"
        /// before anything is traced or sent.
        /// </summary>
        public override async ETTask<DData> SendDist(int distId, ushort msgId, DData args)
        {
            if (!Config.IsDistJoin(distId)) return ResponseUtil.CommonError("Server_Join_Area_Error");
            Tracer.Area.Trace("Game service({0}) send command({2}) to dist {1}, with args: {3}", Id, distId, GetInvokerName(msgId), args);
            // For this process's own dist the command runs locally through Invoke instead of going
            // through the area server; other dists are relayed with skip 0.
            if (distId == App.DistId) return await Invoke(msgId, args);
            return await SendRelay(distId, 0, msgId, args);
        }

        /// <summary>
        /// count starts at Config.Count and drops by one when skip &gt; 0: Config.Count 1 with skip
        /// 3 gives 0 and returns an empty dictionary without sending, while skip 0 gives 1 and
        /// sends. The relay uses dist id 0 with the caller's skip.
        /// </summary>
        public override async ETTask<Dictionary<int, DData>> SendDists(ushort msgId, DData args, int skip = 0)
        {
            var count = Config.Count;
            if (skip > 0) count--;
            if (count <= 0) return new Dictionary<int, DData>();
            Tracer.Area.Trace("Game service({0}) send batch command({1}), with args: {2}", Id, GetInvokerName(msgId), args);
            var result = await SendRelay(0, skip, msgId, args);
            // A failed reply yields null rather than an empty dictionary, and the as cast also
            // yields null if "result" holds another type.
            if(!ErrType.IsSuccess(result)) return null;
            return result.Query("result") as Dictionary<int, DData>;
        }

        /// <summary>
        /// Mirrors SendDist without a reply. An unjoined dist is logged and the message is dropped.
        /// </summary>
        public override void PostDist(int distId, ushort msgId, DData args)
        {
            if (!Config.IsDistJoin(distId))
            {
                Log.Error($"区组{distId}尚未加入服务({Id})，发送消息{GetInvokerName(msgId)}，参数：{args}");
                return;
            }
            Tracer.Area.Trace("Game service({0}) post message({2}) to dist {1}, with args: {3}", Id, distId, GetInvokerName(msgId), args);
            if (distId == App.DistId)
            {
                // The local handler is started with Coroutine() instead of being awaited, so
                // PostDist does not see its result.
                Invoke(msgId, args).Coroutine();
                return;
            }
            PostRelay(distId, 0, msgId, args);
        }

        /// <summary>
        /// There is no joined-dist check or local shortcut here; the batch goes straight to
        /// PostRelay with dist id 0, where the count check is applied.
        /// </summary>
        public override void PostDists(ushort msgId, DData args, int skip = 0)
        {
            Tracer.Area.Trace("Game service({0}) post batch message({1}), with args: {2}", Id, GetInvokerName(msgId), args);
            PostRelay(0, skip, msgId, args);
        }

        /// <summary>
        /// Uses the same error mapping as SendArea but sends an AreaServiceRelayRequest that also
        /// carries DistId and Skip. SendDist passes a real dist id with skip 0, and SendDists
        /// passes 0 with the caller's skip.
        /// </summary>
        private async ETTask<DData> SendRelay(int distId, int skip, ushort msgId, DData args)
        {
            try
            {
                var response = await App.GetSession(Config.Area.InnerIPPort).Call(new AreaServiceRelayRequest
                {
                    DistId = distId, Skip = skip,
                    Service = Id,
                    MsgId = msgId,
                    Data = args.ToBytes()
                });
                if (response.Error != ErrorCode.ERR_Success) return ResponseUtil.CommonError("Server_Error");
                return DData.FromBytes(((InnerResponse)response).Data);
            }
            catch (RpcException e)
            {
                Log.Warning($"Send {GetInvokerName(msgId)} error:\n {e}");
                return ResponseUtil.CommonError(e.Error > 100000 ? "Server_Error" : "Server_Connect_Fail");
            }
            catch (System.Exception e)
            {
                Log.Error(e);
                return ResponseUtil.CommonError("Server_Error");
            }
        }

        /// <summary>
        /// Uses the same target count as SendDists and drops the message silently when it reaches
        /// zero, for example Config.Count 0, or 1 with skip &gt; 0. For PostDist's calls skip is 0,
        /// so only Config.Count matters.
        /// </summary>
        private void PostRelay(int distId, int skip, ushort msgId, DData args)
        {
            var count = Config.Count;
            if (skip > 0) count--;
            if (count <= 0) return;
            App.GetSession(Config.Area.InnerIPPort).Send(new AreaServiceRelayMessage
            {
                DistId = distId,
                Skip = skip,
                Service = Id,
                MsgId = msgId,
                Data = args.ToBytes()
            });
        }

        #region for work

        /// <summary>
        /// 是否为本区组的第一个分组
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool IsFirstDist() => Config.IsFirstDist(App.DistId);
        
        #endregion
    }
}
