/*
 * Runs the training-camp area service under ten play-service ids, each keeping its own members,
 * seat map, freed robot seats and pending battles. A member joins a camp, then takes a seat (room
 * × 100 + config No) through a senior, normal, snatch or robot command; Sit always ends the
 * member's current training first. Training ends through Stop (voluntary, camp transfer or the
 * minute time-up check) or through EndTrain when snatched, and every end pushes the harvest to the
 * member. A battle is stored between BEGIN and END or CANCEL under a generated id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 训练营的区域服一侧：阵营、5 个房间的座位（每个房间的座位为 CastleTrainCampHarvestConfig 的各行）、
    /// 谁从何时在哪训练、抢夺与机器人座位。训练开始时收获一轮，之后每满一轮间隔再收获一轮，直到训练时长；
    /// 训练结束（结束、被抢、时间到）时推送 TrainBalanceResult，由游戏服发邮件
    /// </summary>
    [PlayServiceProxy(AppType.Area, 11)]
    [PlayServiceProxy(AppType.Area, 12)]
    [PlayServiceProxy(AppType.Area, 13)]
    [PlayServiceProxy(AppType.Area, 14)]
    [PlayServiceProxy(AppType.Area, 15)]
    [PlayServiceProxy(AppType.Area, 16)]
    [PlayServiceProxy(AppType.Area, 17)]
    [PlayServiceProxy(AppType.Area, 18)]
    [PlayServiceProxy(AppType.Area, 19)]
    [PlayServiceProxy(AppType.Area, 20)]
    public class AreaTrainServiceProxy : AreaPlayServiceProxy
    {
        /// <summary>
        /// Service state for this proxy's Id, fetched or created in OnInitialized.
        /// </summary>
        protected AreaTrainService self;
        public override IPlayService Provider => self;

        protected override void OnInitialized()
        {
            self = PlayServiceSystem.GetOrNewService<AreaTrainService>(SingleComponent<AreaPlayServiceComponent>.Instance, Id);
        }

        public override void Start()
        {
            // Starts the time-up loop, which runs until the timer component is disposed.
            CheckTimeUpAsync().Coroutine();
        }

        public override async ETTask ResetAsync()
        {
            // Clears all state without pushing any settlement to members still training.
            self.Members.Clear();
            self.Seats.Clear();
            self.Robots.Clear();
            self.Battles.Clear();
        }

        private async ETVoid CheckTimeUpAsync()
        {
            TimerComponent timer = TimerComponent.Instance;
            while (!timer.IsDisposed)
            {
                // Settles once a minute, so a finished training may end up to about a minute late.
                // Harvest caps the rounds at the training time, so the delay adds nothing.
                await timer.WaitAsync(60 * 1000);
                SettleTimeUp();
            }
        }

        /// <summary>
        /// 训练时间已到的成员结算
        /// </summary>
        public void SettleTimeUp()
        {
            int now = DateMgr.Game.Now;
            foreach (AreaTrainMember member in self.Members.Values.Where(m => m.Seat > 0 && m.Time + CommonConfig.CastleTrainCampTrainTime <= now).ToList())
            {
                // Time is up, so Stop applies no senior halving here even though lossless is
                // false.
                Stop(member, false);
            }
        }

        #region 座位与收获

        /// <summary>
        /// Rooms 1 to 5 in order, Nos ascending within each room: No 3 in room 2 is seat 203. This
        /// order decides which seat the FIND and START_NORMAL searches pick first.
        /// </summary>
        private static IEnumerable<int> AllSeats()
        {
            List<int> nos = CastleTrainCampHarvestConfigCategory.Instance.GetKeys();
            nos.Sort();
            return Enumerable.Range(1, 5).SelectMany(room => nos.Select(no => room * 100 + no));
        }

        /// <summary>
        /// The config comes from the last two digits, so every room shares the same seat layout.
        /// </summary>
        private static CastleTrainCampHarvestConfig GetConfig(int seat) => CastleTrainCampHarvestConfigCategory.Instance.Get(seat % 100);

        /// <summary>
        /// 还被机器人占着的座位
        /// </summary>
        private bool IsRobot(int seat) => GetConfig(seat).Robot && !self.Robots.Contains(seat) && !self.Seats.ContainsKey(seat);

        /// <summary>
        /// Empty means no member sits there and no robot holds it.
        /// </summary>
        private bool IsEmpty(int seat) => !self.Seats.ContainsKey(seat) && !IsRobot(seat);

        /// <summary>
        /// Seats maps seat to actor id, which is then looked up in Members.
        /// </summary>
        private AreaTrainMember GetHolder(int seat) => self.Seats.TryGetValue(seat, out long actorId) ? self.Members[actorId] : null;

        /// <summary>
        /// Counts joined members of the camp, whether sitting or not.
        /// </summary>
        private int CountCamp(int camp) => self.Members.Values.Count(m => m.Camp == camp);

        /// <summary>
        /// 成员本次训练到 now 的收获（积分, 道具）
        /// </summary>
        private static (int, int) Harvest(AreaTrainMember member, int now)
        {
            CastleTrainCampHarvestConfig config = GetConfig(member.Seat);
            int period = CommonConfig.CastleTrainCampHarvestTime;
            // One round at the start plus one per full period elapsed, capped at TrainTime /
            // period and doubled for the smallest camp. With period 600 and train time 3600, 1300
            // s in gives 3 rounds (6 doubled), and 4000 s in stays at 6 (12 doubled).
            long times = Math.Min((now - member.Time) / period + 1, CommonConfig.CastleTrainCampTrainTime / period) * (member.IsDouble ? 2 : 1);
            // Addition adds to a base rate of 1: addition 0.5 with 3 rounds gives rate 4.5, so
            // config Score 10 yields 45, truncated to int.
            Fix64 rate = (Fix64.one + member.Addition) * times;
            return ((int)(config.Score * rate), (int)(config.Item * rate));
        }

        /// <summary>
        /// 在座位上开始训练（先结束正在进行的训练）；人最少的阵营收获翻倍
        /// </summary>
        private DData Sit(AreaTrainMember member, int seat, long power, bool isVip, Fix64 add, bool lossless)
        {
            // Ending the old training first keeps a member on at most one seat; lossless applies
            // to that old seat's settlement.
            Stop(member, lossless);
            member.Seat = seat;
            member.Time = DateMgr.Game.Now;
            member.Power = power;
            member.IsVip = isVip;
            member.Addition = add;
            int count = CountCamp(member.Camp);
            // Doubling is fixed at sit time and needs every other camp to be strictly larger.
            // Camps of 3, 5, 5 double the camp of 3; camps of 4 and 4 double neither.
            member.IsDouble = Enumerable.Range(1, CommonConfig.CastleTrainCampCampNum).All(c => c == member.Camp || CountCamp(c) > count);
            // Overwrites without checking; every caller checks the seat is empty or robot-held
            // beforehand.
            self.Seats[seat] = member.ActorId;
            return new DData("time", member.Time, "slot", seat, "add", add, "up", member.IsDouble, "isVip", isVip);
        }

        /// <summary>
        /// 结束训练并结算；时间未到就结束高级训练时积分减半，除非无损
        /// </summary>
        private void Stop(AreaTrainMember member, bool lossless)
        {
            // Seat 0 means not training, which also makes a member's first Sit skip settlement.
            if (member.Seat == 0)
            {
                return;
            }
            int now = DateMgr.Game.Now;
            (int score, int item) = Harvest(member, now);
            // Leaving a senior seat early halves only the score; items are kept in full.
            if (!lossless && GetConfig(member.Seat).Senior && now < member.Time + CommonConfig.CastleTrainCampTrainTime)
            {
                score /= 2;
            }
            EndTrain(member, score, item, false);
        }

        private void EndTrain(AreaTrainMember member, int score, int item, bool snatched)
        {
            // Frees the seat and resets timing and defends before pushing s (score), f (item), b
            // (snatched) and the end time.
            self.Seats.Remove(member.Seat);
            member.Seat = 0;
            member.Time = 0;
            member.Defends = 0;
            Push(member.ActorId, nameof(TrainBalanceResult), new DData("s", score, "f", item, "b", snatched, "time", DateMgr.Game.Now));
        }

        private DData SeatInfo(int seat)
        {
            // Decodes the seat id back into room and no, then adds holder fields or a robot flag
            // when present.
            DData info = new DData("room", seat / 100, "no", seat % 100);
            AreaTrainMember holder = GetHolder(seat);
            if (holder != null)
            {
                info.Set("target", holder.ActorId);
                info.Set("camp", holder.Camp);
                info.Set("power", holder.Power);
                info.Set("time", holder.Time);
                info.Set("isVip", holder.IsVip);
            }
            else if (IsRobot(seat))
            {
                info.Set("robot", true);
            }
            return info;
        }

        private bool TryGetMember(long actorId, out AreaTrainMember member, out DData error)
        {
            // JOIN, VIEW_CAMPS and BATTLE_CANCEL are the only commands that don't require a joined
            // member.
            error = self.Members.TryGetValue(actorId, out member) ? null : ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            return error == null;
        }

        private static bool TryGetSeat(DData args, out int seat, out DData error)
        {
            // A missing room or no defaults to 0, which fails the checks below. Rooms run 1 to 5,
            // and no must match a harvest config.
            int room = args.QueryInt("room", 0);
            int no = args.QueryInt("no", 0);
            seat = room * 100 + no;
            error = room <= 0 || room > 5 ? ResponseUtil.CommonError("CastleTrainCamp_NoRoom")
                : CastleTrainCampHarvestConfigCategory.Instance.Get(no) == null ? ResponseUtil.CommonError("CastleTrainCamp_NoConfig") : null;
            return error == null;
        }

        #endregion

        #region 加入与查看

        [ServerCommand(10101)]
        public async ETTask<DData> G2AS_AREA_TRAIN_JOIN(DData args)
        {
            long actorId = args.QueryLong("me");
            // Repeat joins keep the existing camp. A new member goes to the camp with fewest
            // members, and on ties the lowest camp number wins, because OrderBy is stable.
            if (!self.Members.TryGetValue(actorId, out AreaTrainMember member))
            {
                int camp = Enumerable.Range(1, CommonConfig.CastleTrainCampCampNum).OrderBy(CountCamp).First();
                self.Members[actorId] = member = new AreaTrainMember { ActorId = actorId, Camp = camp };
            }
            return new DData("camp", member.Camp);
        }

        [ServerCommand(10102)]
        public async ETTask<DData> G2AS_AREA_TRAIN_VIEW_ROOM(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            // Room defaults to 1 here, whereas the seat commands reject a missing room.
            int room = args.QueryInt("room", 1);
            if (room <= 0 || room > 5)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoRoom");
            }
            List<DData> seats = AllSeats().Where(s => s / 100 == room).Select(SeatInfo).ToList();
            return new DData("room", room, "camp", member.Camp, "seats", seats);
        }

        [ServerCommand(10106)]
        public async ETTask<DData> G2AS_AREA_TRAIN_VIEW_PLAYER(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out _, out DData error) || !TryGetSeat(args, out int seat, out error))
            {
                return error;
            }
            DData info = SeatInfo(seat);
            AreaTrainMember holder = GetHolder(seat);
            // Only an occupied seat reports the holder's harvest so far.
            if (holder != null)
            {
                (int score, int item) = Harvest(holder, DateMgr.Game.Now);
                info.Set("s", score);
                info.Set("f", item);
            }
            return info;
        }

        [ServerCommand(10111)]
        public async ETTask<DData> G2AS_AREA_TRAIN_VIEW_CAMPS(DData args)
        {
            // num counts every member of the camp; seats counts only those sitting now.
            List<DData> camps = Enumerable.Range(1, CommonConfig.CastleTrainCampCampNum)
                .Select(c => new DData("camp", c, "num", CountCamp(c), "seats", self.Seats.Values.Count(a => self.Members[a].Camp == c))).ToList();
            return new DData("camps", camps);
        }

        [ServerCommand(10113)]
        public async ETTask<DData> G2AS_AREA_TRAIN_FIND_EMPTY(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out _, out DData error))
            {
                return error;
            }
            int seat = AllSeats().FirstOrDefault(IsEmpty);
            // FirstOrDefault returns 0 when nothing matches, and no seat id is 0 since rooms start
            // at 1, so an empty DData means none was found.
            return seat == 0 ? new DData() : SeatInfo(seat);
        }

        [ServerCommand(10114)]
        public async ETTask<DData> G2AS_AREA_TRAIN_FIND_ENEMY(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            // Picks the first enemy-held seat in seat order, with no regard to power.
            int seat = AllSeats().FirstOrDefault(s => GetHolder(s) is { } holder && holder.Camp != member.Camp);
            return seat == 0 ? new DData() : SeatInfo(seat);
        }

        /// <summary>
        /// 可抢的座位：敌方阵营训练者中战力与自己最接近的
        /// </summary>
        [ServerCommand(10115)]
        public async ETTask<DData> G2AS_AREA_TRAIN_FIND_SNATCH(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            long power = args.QueryLong("power", 0);
            // The smallest power gap wins, with ties going to the lower seat id. Own power 1000
            // against 900 and 1150 picks 900.
            AreaTrainMember target = self.Seats.Values.Select(a => self.Members[a]).Where(m => m.Camp != member.Camp)
                .OrderBy(m => Math.Abs(m.Power - power)).ThenBy(m => m.Seat).FirstOrDefault();
            return target == null ? new DData() : SeatInfo(target.Seat);
        }

        #endregion

        #region 训练

        [ServerCommand(10103)]
        public async ETTask<DData> G2AS_AREA_TRAIN_START_SENIOR(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error) || !TryGetSeat(args, out int seat, out error))
            {
                return error;
            }
            // A robot-held senior seat must be taken through ATK_ROBOT first.
            if (!GetConfig(seat).Senior || !IsEmpty(seat))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // add becomes the harvest addition, and lossless only affects ending any previous
            // training.
            return Sit(member, seat, args.QueryLong("power", 0), args.QueryBoolean("isVip", false), args.QueryFix64("add"), args.QueryBoolean("lossless", false));
        }

        /// <summary>
        /// 普通训练：坐到房间（没给房间时为任意房间）里第一个空着的普通座位
        /// </summary>
        [ServerCommand(10104)]
        public async ETTask<DData> G2AS_AREA_TRAIN_START_NORMAL(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            int room = args.QueryInt("room", 0);
            // Room 0 searches every room in AllSeats order.
            if (room < 0 || room > 5)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoRoom");
            }
            int seat = AllSeats().FirstOrDefault(s => (room == 0 || s / 100 == room) && !GetConfig(s).Senior && IsEmpty(s));
            if (seat == 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return Sit(member, seat, args.QueryLong("power", 0), args.QueryBoolean("isVip", false), args.QueryFix64("add"), args.QueryBoolean("lossless", false));
        }

        [ServerCommand(10105)]
        public async ETTask<DData> G2AS_AREA_TRAIN_STOP(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            // Stopping while not training does nothing and still replies empty.
            Stop(member, args.QueryBoolean("lossless", false));
            return new DData();
        }

        [ServerCommand(10112)]
        public async ETTask<DData> G2AS_AREA_TRAIN_TRANSFER_CAMP(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            int camp = args.QueryInt("camp", 0);
            if (camp <= 0 || camp > CommonConfig.CastleTrainCampCampNum)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // Current training ends first with the usual early-stop penalty, so a sitting member
            // never carries a changed camp.
            Stop(member, false);
            member.Camp = camp;
            return new DData();
        }

        #endregion

        #region 抢夺

        /// <summary>
        /// 目标正在训练且是敌方阵营
        /// </summary>
        private DData CheckTarget(AreaTrainMember member, long target, out AreaTrainMember defender)
        {
            // The target must be a joined member, sitting, in another camp.
            return self.Members.TryGetValue(target, out defender) && defender.Seat > 0 && defender.Camp != member.Camp ? null : ResponseUtil.CommonError("Data_Error");
        }

        [ServerCommand(10107)]
        public async ETTask<DData> G2AS_AREA_TRAIN_LOAD_OPPONENT(DData args)
        {
            if (!TryGetMember(args.QueryLong("me"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            return CheckTarget(member, args.QueryLong("target", 0), out _) ?? new DData();
        }

        /// <summary>
        /// 开始抢夺战斗：记下战斗，回复战斗 id 与守方守住座位的次数
        /// </summary>
        [ServerCommand(10108)]
        public async ETTask<DData> G2AS_AREA_TRAIN_BATTLE_BEGIN(DData args)
        {
            if (!TryGetMember(args.QueryLong("lhs"), out AreaTrainMember member, out DData error))
            {
                return error;
            }
            error = CheckTarget(member, args.QueryLong("rhs", 0), out AreaTrainMember defender);
            if (error != null)
            {
                return error;
            }
            long id = IdGenerater.GenerateId();
            // The whole request is kept along with the defender's seat at this moment. END later
            // reads sign, names, powers, isVip and add from it.
            args.Set("seat", defender.Seat);
            self.Battles[id] = args;
            // d counts defends since the defender's last EndTrain, which resets it to 0.
            return new DData("id", id, "d", defender.Defends);
        }

        /// <summary>
        /// 抢夺结果：胜则抢走守方收获的一部分并结束其训练（sign 时坐上该座位），败则守方守住次数加一
        /// </summary>
        [ServerCommand(10109)]
        public async ETTask<DData> G2AS_AREA_TRAIN_BATTLE_END(DData args)
        {
            // Remove fetches and deletes the battle in one step, so each id ends once and a
            // cancelled id fails.
            if (!self.Battles.Remove(args.QueryLong("id", 0), out DData battle) || !TryGetMember(battle.QueryLong("lhs"), out AreaTrainMember member, out DData error))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            bool win = args.QueryBoolean("win", false);
            int seat = battle.QueryInt("seat");
            AreaTrainMember defender = self.Members[battle.QueryLong("rhs")];
            int score = 0, item = 0;
            // Resolves only if the defender still holds the seat recorded at BEGIN. Otherwise
            // score and item stay 0 and defends is unchanged.
            if (defender.Seat == seat)
            {
                if (win)
                {
                    (int harvestScore, int harvestItem) = Harvest(defender, DateMgr.Game.Now);
                    // Snatch is a percentage of the defender's current harvest, and the defender
                    // keeps the rest: 250 score with Snatch 30 gives the attacker 75 and the
                    // defender 175.
                    score = harvestScore * GetConfig(seat).Snatch / 100;
                    item = harvestItem * GetConfig(seat).Snatch / 100;
                    EndTrain(defender, harvestScore - score, harvestItem - item, true);
                }
                else
                {
                    defender.Defends++;
                }
            }
            // The attacker takes the seat only on a win with sign set and the seat empty. Sit
            // settles the attacker's own training first.
            DData response = win && battle.QueryBoolean("sign", false) && IsEmpty(seat)
                ? Sit(member, seat, battle.QueryLong("lpower"), battle.QueryBoolean("isVip"), battle.QueryFix64("add"), false) : new DData();
            response.Set("score", score);
            response.Set("item", item);
            // Icons and frames come from this request; names and powers come from the stored BEGIN
            // request.
            response.Set("result", new DData("lhs", member.ActorId, "lname", battle.Query("lname"), "lpower", battle.QueryLong("lpower"),
                "licon", args.QueryInt("licon"), "lframe", args.QueryInt("lframe"), "rhs", defender.ActorId, "rname", battle.Query("rname"),
                "rpower", battle.QueryLong("rpower"), "ricon", args.QueryInt("ricon"), "rframe", args.QueryInt("rframe"), "win", win, "room", seat / 100, "no", seat % 100));
            return response;
        }

        /// <summary>
        /// 抢夺战斗出错：放弃这场战斗
        /// </summary>
        [ServerCommand(10110)]
        public async ETTask<DData> G2AS_AREA_TRAIN_BATTLE_CANCEL(DData args)
        {
            // An id already ended, cancelled or never issued leaves Battles unchanged.
            self.Battles.Remove(args.QueryLong("id", 0));
            return new DData();
        }

        /// <summary>
        /// 打机器人：机器人占着的座位空出来（sign 时坐上），得到机器人在该座位的一轮收获
        /// </summary>
        [ServerCommand(10116)]
        public async ETTask<DData> G2AS_AREA_TRAIN_ATK_ROBOT(DData args)
        {
            // The member is found from a guid via RadixHelper.UID, not from "me".
            if (!TryGetMember(RadixHelper.UID(args.QueryString("guid")), out AreaTrainMember member, out DData error) || !TryGetSeat(args, out int seat, out error))
            {
                return error;
            }
            if (!IsRobot(seat))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The seat stays free of its robot until ResetAsync, even when sign is false.
            self.Robots.Add(seat);
            CastleTrainCampHarvestConfig config = GetConfig(seat);
            DData response = args.QueryBoolean("sign", false)
                ? Sit(member, seat, args.QueryLong("power", 0), args.QueryBoolean("isVip", false), args.QueryFix64("add"), false) : new DData();
            // The reward is one plain round of the seat config, without addition or doubling.
            response.Set("score", config.Score);
            response.Set("item", config.Item);
            return response;
        }

        #endregion
    }
}
