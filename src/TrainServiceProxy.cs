/*
 * Handles role commands for the castle training camp. Most commands first check the role's
 * CastleTrainCampInfo locally and then forward a request carrying the role's actor id to an area
 * service through SendArea. Only after the area replies with success do they change local state:
 * rewards, training fields, counters, task and theme progress, and analytics logs. TryBonusTrain
 * and TryStartTrain read score, item and training fields from those replies. A snatch battle needs
 * LOAD_OPPONENT, which stores the enemy, before START_BATTLE. The draw and box commands run
 * locally against config tables and the role's DrawInfo counters.
 */
using ETModel;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace ETHotfix
{
    /// <summary>
    /// The proxy is registered for AppType.Area once for each value from 11 to 20.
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
    public class TrainServiceProxy : GamePlayServiceProxy
    {
        #region Train RoleCommand
        /// <summary>
        /// Joins only when no service is recorded yet. The area assigns a camp, and this proxy's
        /// Service and that camp are stored. A non-zero Service returns success with no area call,
        /// and an area failure leaves the info unchanged.
        /// </summary>
        [Command(8101)]
        public async ETTask<DData> CMD_AREA_TRAIN_JOIN(Role role, DData args)
        {
            var info = role.CastleTrainCampInfo;
            if (info.Service == 0)
            {
                var result = await SendArea(10101, new DData("me", role.ActorId));
                if (!ErrType.IsSuccess(result))
                {
                    return result;
                }
                var camp = result.QueryInt("camp", 0);
                info.Service = Service;
                info.Camp = camp;
            }
            return ResponseUtil.Success;
        }

        [Command(8102)]
        public async ETTask<DData> CMD_AREA_TRAIN_VIEW_ROOM(Role role, DData args)
        {
            // A role that has not joined is joined first through CMD_AREA_TRAIN_JOIN, so viewing a
            // room does not fail with the no-join error. A join failure is returned as is.
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                var result = await this.CMD_AREA_TRAIN_JOIN(role, args);
                if (!ErrType.IsSuccess(result))
                {
                    return result;
                }
            }

            // The caller's args are forwarded whole, with the role's actor id added under me.
            args.Set("me", role.ActorId);
            return await SendArea(10102, args);
        }

        /// <summary>
        /// Grants the score and item amounts of an area reply as ID_Score1135 and ID_Score1136 and
        /// adds the matching task records. Each amount is handled on its own and skipped unless
        /// positive, and silent is passed to GiveBonus as 1 or 0.
        /// </summary>
        void TryBonusTrain(Role role, DData args, bool silent = false)
        {
            var isSilent = silent ? 1 : 0;
            var score = args.QueryInt("score", 0);
            if (score > 0)
            {
                role.GiveBonus(MainItemIdentity.ID_Score1135, score, "堡垒训练营", isSilent, 0);
                role.AddTaskRecord(TaskType.CastleTrainCampSenior, score);
            }
            var item = args.QueryInt("item", 0);
            if (item > 0)
            {
                role.GiveBonus(MainItemIdentity.ID_Score1136, item, "堡垒训练营", isSilent, 0);
                role.AddTaskRecord(TaskType.CastleTrainCampNormal, item);
            }
        }

        /// <summary>
        /// Copies the training fields of an area reply onto the role's info: time, slot into Seat,
        /// add into Addition, up into IsDouble, and isVip. Absent fields become 0 or false.
        /// </summary>
        void TryStartTrain(CastleTrainCampInfo train, DData data)
        {
            train.Time = data.QueryLong("time", 0);
            train.Seat = data.QueryInt("slot", 0);
            train.Addition = data.QueryFix64("add");
            train.IsDouble = data.QueryBoolean("up", false);
            train.IsVip = data.QueryBoolean("isVip", false);
        }

        [Command(8103)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_SENIOR(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            var room = args.QueryInt("room", 0);
            // Rooms are numbered 1 to 5 inclusive, and a missing room field reads as 0 and is
            // rejected.
            if (room <= 0 || room > 5)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoRoom");
            }
            var no = args.QueryInt("no", 0);
            // no must name an existing harvest config; otherwise the request stops before reaching
            // the area.
            if (CastleTrainCampHarvestConfigCategory.Instance.Get(no) == null)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoConfig");
            }
            args.Set("me", role.ActorId);
            // These values are known only on the role here, so they are added to the forwarded
            // args.
            args.Set("add", train.GetVipAddition());
            args.Set("power", role.Figure.PvpPower);
            args.Set("isVip", role.IsInFantasyCard());
            // lossless is true only while a senior training runs, the card is active and Lossless
            // is still false. For example, InTrain, IsSenior, an active card and Lossless false
            // give true.
            var lossless = train.InTrain && train.IsSenior && role.IsInFantasyCard() && !train.Lossless;
            args.Set("lossless", lossless);
            var response = await SendArea(10103, args);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            // Lossless is set only after the area succeeds, so a failed request does not use it
            // up. Once it is true, later computations give false, so it is spent at most once.
            train.Lossless |= lossless;
            // Rewards in the reply are granted before the new training fields are copied in; both
            // steps read the same reply.
            TryBonusTrain(role, response);
            TryStartTrain(train, response);
            role.AddTaskRecord(TaskType.CastleTrainCampStart, 1);
            role.AddThemeProg(ThemeType.PERSONAL_CASTLECAMP, 1);
            // The role's exported bonus is attached under bonus to the area reply, which is then
            // returned as the response.
            var bonus = role.ExportBonus();
            response.Set("bonus", bonus);
            // The camp and seat logged here are read after TryStartTrain has updated the seat.
            TA.LogCastleTrialCamp(role.Player, 1, false, false, null, new DData("campid", train.Camp, "seat", train.Seat), null, null);
            return response;
        }

        [Command(8104)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_NORMAL(Role role, DData args)
        {
            // Same flow as the senior start, but with no room or config checks and no exported
            // bonus, and it returns plain success instead of the area reply.
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            args.Set("me", role.ActorId);
            args.Set("power", role.Figure.PvpPower);
            args.Set("add", train.GetVipAddition());
            args.Set("isVip", role.IsInFantasyCard());
            var lossless = train.InTrain && train.IsSenior && role.IsInFantasyCard() && !train.Lossless;
            args.Set("lossless", lossless);
            var response = await SendArea(10104, args);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            train.Lossless |= lossless;
            TryBonusTrain(role, response);
            TryStartTrain(train, response);
            role.AddTaskRecord(TaskType.CastleTrainCampStart, 1);
            role.AddThemeProg(ThemeType.PERSONAL_CASTLECAMP, 1);
            TA.LogCastleTrialCamp(role.Player, 1, true, false, null, null, null, null);
            return ResponseUtil.Success;
        }

        [Command(8105)]
        public async ETTask<DData> CMD_AREA_TRAIN_STOP(Role role, DData args)
        {
            var train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            // Uses the same lossless rule as the start commands, here applied to stopping a
            // running senior training.
            var lossless = false;
            if (train.InTrain && role.IsInFantasyCard() && !train.Lossless && train.IsSenior)
            {
                lossless = true;
            }
            var response = await SendArea(10105, new DData("me", role.ActorId, "lossless", lossless));
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            train.Lossless |= lossless;
            // Camp and seat are read into the log data before StopTrain runs.
            var extra = new DData("campid", train.Camp, "seat", train.Seat);
            train.StopTrain();
            // Rewards from the stop reply are granted after the local training state is cleared.
            TryBonusTrain(role, response);
            TA.LogCastleTrialCamp(role.Player, 4, false, false, extra, null, null, null);
            return ResponseUtil.Success;
        }

        [Command(8106)]
        public async ETTask<DData> CMD_AREA_VIEW_PLAYER(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            var room = args.QueryInt("room", 0);
            if (room <= 0 || room > 5)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoRoom");
            }
            var no = args.QueryInt("no", 0);
            if (CastleTrainCampHarvestConfigCategory.Instance.Get(no) == null)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoConfig");
            }
            args.Set("me", role.ActorId);
            return await SendArea(10106, args);
        }

        [Command(8107)]
        public async ETTask<DData> CMD_AREA_TRAIN_LOAD_OPPONENT(Role role, DData args)
        {
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            // The snatch limit is checked here and again in START_BATTLE. SnatchTimes rises only
            // after a finished battle or robot attack.
            if (train.SnatchTimes >= train.GetMaxSnatchTimes())
            {
                return ResponseUtil.CommonError("Battle_No_Times");
            }
            args.Set("me", role.ActorId);
            // The area checks the target first; only after it succeeds is the target's
            // CastleSnatch team loaded.
            var response = await SendArea(10107, args);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            var result = await GetTeamAsync(args.QueryLong("target", 0), TeamType.CastleSnatch);
            if (!ErrType.IsSuccess(result))
            {
                // A failed team load returns its own error code, not the load result.
                return ResponseUtil.CommonError("Battle_Load_Enemy_Fail");
            }
            // The sign flag is stored with the enemy data so that START_BATTLE can read it back
            // later.
            result.Set("sign", args.QueryBoolean("sign", false));
            var id = IdGenerater.GenerateId();
            // The generated id is both the key AddBattle stores the enemy under and the seed
            // returned to the client. START_BATTLE reads this stored data through GetBattleEnemy.
            role.Player.AddBattle(BattleType.CastleTrainCamp, id, result);
            var resData = new DData(2);
            resData.Set("seed", id);
            resData.Set("opponent", result);
            return resData;
        }

        [Command(8108)]
        public async ETTask<DData> CMD_AREA_TRAIN_START_BATTLE(Role role, DData args)
        {
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            if (train.SnatchTimes >= train.GetMaxSnatchTimes())
            {
                return ResponseUtil.CommonError("Battle_No_Times");
            }

            var type = BattleType.CastleTrainCamp;
            // Null means no LOAD_OPPONENT result is stored for this type, and it is reported as
            // expired data.
            var data = role.Player.GetBattleEnemy(type);
            if (data == null)
            {
                return ResponseUtil.CommonError("Battle_Data_Expired");
            }
            var defender = data.QueryLong("ActorId", 0);
            var defPower = data.QueryData("team").QueryLong("Power", 0);
            var power = role.Figure.PvpPower;

            // The left side is the attacker and the right side is the stored defender, each with a
            // name and a power.
            DData request = new DData(8);
            request.Set("lhs", role.ActorId);
            request.Set("lname", role.Name);
            request.Set("lpower", power);

            request.Set("rhs", defender);
            request.Set("rname", data.Query("Name"));
            request.Set("rpower", defPower);

            request.Set("isVip", role.IsInFantasyCard());

            // The sign flag comes from the stored enemy data, not from this request's args. When
            // it is set, the VIP addition is sent as well.
            var sign = data.QueryBoolean("sign", false);
            if (sign)
            {
                request.Set("sign", true);
                request.Set("add", train.GetVipAddition());
            }

            var response = await SendArea(10108, request);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }

            // The area reply carries the battle id used by the later result or cancel message, and
            // the defender buff level d passed to the local battle check.
            var serverBid = response.QueryLong("id", 0);
            var buff = response.QueryInt("d", 0);

            var atkTeam = role.Player.GetTeamDb(TeamType.CastleSnatch);
            args.Set("team", atkTeam);
            args.Set("defBuffLevel", buff);
            // The battle is checked locally with the attacker's CastleSnatch team. The stored
            // enemy is then removed whatever the outcome, so another attempt needs a new
            // LOAD_OPPONENT.
            var result = await BattleHelper.QueryBattle(type, role.Player, args, BattleCheckKind.Battle);
            role.Player.RemoveBattle(type);

            if (!ErrType.IsSuccess(result))
            {
                // When the check fails, the area is told about battle serverBid through PostArea,
                // which is not awaited.
                PostArea(10110, new DData("id", serverBid));
                return result;
            }

            var logDb = result.QueryData("logDb");
            var resultInfo = result.QueryData("resultDb");
            var isWin = logDb.QueryBoolean("iswin", false);

            // The first request object is cleared and reused for the result message.
            request.Clear();
            request.Set("id", serverBid);
            request.Set("win", isWin);
            request.Set("record", logDb);
            request.Set("licon", role.Figure.Icon);
            request.Set("lframe", role.Figure.Frame);
            request.Set("ricon", data.QueryInt("Icon", 0));
            request.Set("rframe", data.QueryInt("Frame", 0));
            response = await SendArea(10109, request);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }

            // Counters and task records advance only after the area accepts the result, for wins
            // and losses alike.
            train.SnatchTimes++;
            role.AddTaskRecord(TaskType.CastleTrainCampSnatch, 1);
            // extra holds camp and seat before a possible new training start, while details is
            // read after it. After a signed win, the two can therefore differ.
            var extra = new DData("campid", train.Camp, "seat", train.Seat);
            if (isWin)
            {
                // Rewards for a won player battle are granted silently.
                TryBonusTrain(role, response, true);
                if (sign)
                {
                    TryStartTrain(train, response);
                    role.AddTaskRecord(TaskType.CastleTrainCampStart, 1);
                    role.AddThemeProg(ThemeType.PERSONAL_CASTLECAMP, 1);
                }
            }
            var details = new DData("campid", train.Camp, "seat", train.Seat);
            TA.LogCastleTrialCamp(role.Player, 2, false, isWin, extra, details, new DData("e", RadixHelper.UID(defender), "s", sign), null);
            // p1 and p2 echo the score and item amounts of the reply, and are 0 when absent.
            var retData = new DData(4);
            retData.Set("resultDb", resultInfo);
            retData.Set("result", response.Query("result"));
            retData.Set("p1", response.QueryInt("score", 0));
            retData.Set("p2", response.QueryInt("item", 0));
            return retData;
        }

        [Command(8109)]
        public async ETTask<DData> CMD_AREA_TRAIN_VIEW_CAMPS(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            return await SendArea(10111, args);
        }

        [Command(8110)]
        public async ETTask<DData> CMD_AREA_TRAIN_TRANSFER_CAMP(Role role, DData args)
        {
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }

            var camp = args.QueryInt("camp", 0);
            // camp must be positive and differ from the current camp.
            if (camp <= 0 || camp == train.Camp)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (train.CampTransferTimes >= train.GetMaxChangeCampNum())
            {
                return ResponseUtil.CommonError();
            }

            // The 500 diamonds are checked before the area call but spent only after it succeeds,
            // so a refused transfer costs nothing.
            if (!role.CheckDiamond(500))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            args.Set("me", role.ActorId);
            var response = await SendArea(10112, args);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }

            role.UseDiamond(500, "堡垒训练营");
            train.Camp = camp;
            train.CampTransferTimes++;
            // Moving camp ends any running training, and rewards in the reply are then granted.
            train.StopTrain();
            TryBonusTrain(role, response);
            return ResponseUtil.Success;
        }

        [Command(8111)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_EMPTY(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            return await SendArea(10113, new DData("me", role.ActorId));
        }

        [Command(8112)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_ENEMY(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            return await SendArea(10114, new DData("me", role.ActorId));
        }

        [Command(8113)]
        public async ETTask<DData> CMD_AREA_TRAIN_FIND_SNATCH(Role role, DData args)
        {
            if (!role.CastleTrainCampInfo.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            var request = new DData(2);
            request.Set("me", role.ActorId);
            request.Set("power", role.Figure.PvpPower);
            return await SendArea(10115, request);
        }

        [Command(8114)]
        public async ETTask<DData> CMD_AREA_TRAIN_BUY_BATTLE_TIMES(Role role, DData args)
        {
            // Runs purely locally. ExtraSnatchTimes counts purchases and is capped by
            // GetBuyBattleNum, and the price comes from GetBuyBattleDiamond, read before the count
            // rises.
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            if (train.ExtraSnatchTimes >= train.GetBuyBattleNum())
            {
                return ResponseUtil.CommonError();
            }
            var cost = train.GetBuyBattleDiamond();
            if (!role.CheckDiamond(cost))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }
            role.UseDiamond(cost, "堡垒训练营");
            train.ExtraSnatchTimes++;
            return ResponseUtil.Success;
        }

        [Command(8115)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_LOW(Role role, DData args)
        {
            // Only batches of 1 or 10 draws are allowed. Each draw costs 2000 ID_Score1135, so num
            // 10 costs 20000, taken in full before any draw.
            var num = args.QueryInt("num", 0);
            if (num != 1 && num != 10)
            {
                return ResponseUtil.CommonError();
            }
            var cost = num * 2000;
            if (role.GetItemNum(MainItemIdentity.ID_Score1135) < cost)
            {
                return ResponseUtil.CommonError("NotEnough_Material");
            }
            role.CostItem(MainItemIdentity.ID_Score1135, cost, "堡垒训练营", true);
            // LowScore grows by the number of draws and is later spent by
            // CMD_AREA_TRAIN_DRAW_LOW_BOX.
            role.CastleTrainCampInfo.LowScore += num;
            var drawInfo = role.DrawInfo;
            List<CastleTrainCampDrawConfig> configs = CastleTrainCampDrawConfigCategory.Instance.GetConfig(true);
            // weights is created once and passed to every draw in this batch.
            var weights = new List<int>(configs.Count);
            var indexes = new int[num];
            for (int i = 0; i < num; i++)
            {
                // The total and turn counters rise before each pick, so the helper sees counts
                // that include the current draw.
                drawInfo.CastleTrainCampLowTotal++;
                drawInfo.CastleTrainCampLowTurnDraw++;
                var index = DrawHelper.GetDynamicCastleTrainCampDrawIndex(configs, weights, CastleTrainCampDrawConfigCategory.Instance.LowTotalWight, drawInfo.CastleTrainCampLowTotal, drawInfo.CastleTrainCampLowPrizeNum, drawInfo.CastleTrainCampLowTurnDraw);
                // A negative index is logged with the three counters, and that draw grants nothing
                // before the loop moves on.
                if (index < 0)
                {
                    role.LogError($"AreaTrain幸运转盘抽奖结果异常({drawInfo.CastleTrainCampLowTotal}/{drawInfo.CastleTrainCampLowPrizeNum}/{drawInfo.CastleTrainCampLowTurnDraw})");
                    continue;
                }
                indexes[i] = index;
                var config = configs[index];
                var bonus = config.GetFirstBonus();
                role.GiveBonus(bonus, "堡垒训练营", 1, 0);
                // A grand prize restarts the turn count and adds one to the prize count. When the
                // prize count passes 20, on the 21st prize, the total and prize counts both return
                // to 0.
                if (config.IsGrandPrize)
                {
                    drawInfo.CastleTrainCampLowTurnDraw = 0;
                    drawInfo.CastleTrainCampLowPrizeNum++;
                    if (drawInfo.CastleTrainCampLowPrizeNum > 20)
                    {
                        drawInfo.CastleTrainCampLowTotal = 0;
                        drawInfo.CastleTrainCampLowPrizeNum = 0;
                    }
                }
                if (config.IsBroadcast)
                {
                    // Broadcast entries announce the role name with the app name in brackets
                    // before it, and log the same record under p14.
                    var name = "[" + App.Name + "]" + role.Name;
                    Api.Horn.SendArea(HornType.CastleTrainCampDrawLow, name, config.Id, bonus.ClassId, bonus.Amount);
                    Api.LogRecord.SendServer("p14", config.Id, name, bonus.ClassId, bonus.Amount);
                }
            }
            // result lists the config index picked by each draw, in draw order.
            return new DData("result", indexes);
        }

        [Command(8116)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_HIGH(Role role, DData args)
        {
            // Mirrors the low draw, using ID_Score1136, HightScore, the Hight counters, the high
            // configs and p15.
            var num = args.QueryInt("num", 0);
            if (num != 1 && num != 10)
            {
                return ResponseUtil.CommonError();
            }
            var cost = num * 2000;
            if (role.GetItemNum(MainItemIdentity.ID_Score1136) < cost)
            {
                return ResponseUtil.CommonError("NotEnough_Material");
            }
            role.CostItem(MainItemIdentity.ID_Score1136, cost, "堡垒训练营", true);
            role.CastleTrainCampInfo.HightScore += num;
            var drawInfo = role.DrawInfo;
            List<CastleTrainCampDrawConfig> configs = CastleTrainCampDrawConfigCategory.Instance.GetConfig(false);
            var weights = new List<int>(configs.Count);
            var indexes = new int[num];
            for (int i = 0; i < num; i++)
            {
                drawInfo.CastleTrainCampHightTotal++;
                drawInfo.CastleTrainCampHightTurnDraw++;
                var index = DrawHelper.GetDynamicCastleTrainCampDrawIndex(configs, weights, CastleTrainCampDrawConfigCategory.Instance.HightTotalWight, drawInfo.CastleTrainCampHightTotal, drawInfo.CastleTrainCampHightPrizeNum, drawInfo.CastleTrainCampHightTurnDraw);
                if (index < 0)
                {
                    role.LogError($"AreaTrain超级转盘抽奖结果异常({drawInfo.CastleTrainCampHightTotal}/{drawInfo.CastleTrainCampHightPrizeNum}/{drawInfo.CastleTrainCampHightTurnDraw})");
                    continue;
                }
                indexes[i] = index;
                var config = configs[index];
                var bonus = config.GetFirstBonus();
                role.GiveBonus(bonus, "堡垒训练营", 1, 0);
                if (config.IsGrandPrize)
                {
                    drawInfo.CastleTrainCampHightTurnDraw = 0;
                    drawInfo.CastleTrainCampHightPrizeNum++;
                    if (drawInfo.CastleTrainCampHightPrizeNum > 20)
                    {
                        drawInfo.CastleTrainCampHightTotal = 0;
                        drawInfo.CastleTrainCampHightPrizeNum = 0;
                    }
                }
                if (config.IsBroadcast)
                {
                    var name = "[" + App.Name + "]" + role.Name;
                    Api.Horn.SendArea(HornType.CastleTrainCampDrawHight, name, config.Id, bonus.ClassId, bonus.Amount);
                    Api.LogRecord.SendServer("p15", config.Id, name, bonus.ClassId, bonus.Amount);
                }
            }
            return new DData("result", indexes);
        }

        [Command(8117)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_LOW_BOX(Role role, DData args)
        {
            // Claims every reached box of the current low storey. Configs are walked in returned
            // order, and the walk stops at the first one whose Score exceeds LowScore. Each
            // unclaimed box pays its first bonus and is flagged.
            var train = role.CastleTrainCampInfo;
            var finalScore = 0;
            var score = train.LowScore;
            var finished = false;
            foreach (CastleTrainCampScoreConfig config in CastleTrainCampScoreConfigCategory.Instance.GetConfigs(train.LowStorey, true))
            {
                if (score < config.Score)
                {
                    break;
                }
                if (!train.CheckLowBoxFlag(config.No))
                {
                    role.GiveBonus(config.GetFirstBonus(), "堡垒训练营", 0, 0);
                    train.SetLowBoxFlag(config.No);
                    if (config.IsFinal)
                    {
                        finished = true;
                        finalScore = config.Score;
                    }
                }
            }
            // Claiming the final box spends its Score and moves to the next storey with the flags
            // cleared; for example, LowScore 35 with a final box at 30 leaves 5. At the top storey
            // the value is held at the max, so the same storey starts again with fresh flags.
            if (finished)
            {
                train.LowScore -= finalScore;
                train.LowStorey++;
                train.ClearLowBoxFlag();
                var maxStorey = CastleTrainCampScoreConfigCategory.Instance.GetMaxStorey(true);
                if (train.LowStorey > maxStorey)
                {
                    train.LowStorey = maxStorey;
                }
            }
            return ResponseUtil.Success;
        }

        [Command(8118)]
        public async ETTask<DData> CMD_AREA_TRAIN_DRAW_HIGH_BOX(Role role, DData args)
        {
            // Works the same as the low box claim, for HightScore, HightStorey and the high flags.
            var train = role.CastleTrainCampInfo;
            var finalScore = 0;
            var score = train.HightScore;
            var finished = false;
            foreach (CastleTrainCampScoreConfig config in CastleTrainCampScoreConfigCategory.Instance.GetConfigs(train.HightStorey, false))
            {
                if (score < config.Score)
                {
                    break;
                }
                if (!train.CheckHightBoxFlag(config.No))
                {
                    role.GiveBonus(config.GetFirstBonus(), "堡垒训练营", 0, 0);
                    train.SetHightBoxFlag(config.No);
                    if (config.IsFinal)
                    {
                        finished = true;
                        finalScore = config.Score;
                    }
                }
            }
            if (finished)
            {
                train.HightScore -= finalScore;
                train.HightStorey++;
                train.ClearHightBoxFlag();
                var maxStorey = CastleTrainCampScoreConfigCategory.Instance.GetMaxStorey(false);
                if (train.HightStorey > maxStorey)
                {
                    train.HightStorey = maxStorey;
                }
            }
            return ResponseUtil.Success;
        }

        [Command(8119)]
        public async ETTask<DData> CMD_AREA_TRAIN_ATK_ROBOT(Role role, DData args)
        {
            // Attacks a robot target and lets the area settle it. There is no stored enemy and no
            // local battle check, and the role's uid and name are sent in the request.
            CastleTrainCampInfo train = role.CastleTrainCampInfo;
            if (!train.IsJoin)
            {
                return ResponseUtil.CommonError("CastleTrainCamp_NoJoin");
            }
            if (train.SnatchTimes >= train.GetMaxSnatchTimes())
            {
                return ResponseUtil.CommonError("Battle_No_Times");
            }
            var request = new DData(8);
            request.Set("target", args.QueryLong("target", 0));
            request.Set("room", args.QueryInt("room", 0));
            request.Set("no", args.QueryInt("no", 0));
            request.Set("guid", RadixHelper.UID(role.ActorId));
            request.Set("name", role.Name);
            request.Set("isVip", role.IsInFantasyCard());
            request.Set("power", role.Figure.PvpPower);
            var sign = args.QueryBoolean("sign", false);
            if (sign)
            {
                request.Set("sign", true);
                request.Set("add", train.GetVipAddition());
            }
            var response = await SendArea(10116, request);
            if (!ErrType.IsSuccess(response))
            {
                return response;
            }
            // On success the snatch counter and task record advance, and the rewards here are not
            // silent, unlike those of a won player battle.
            train.SnatchTimes++;
            role.AddTaskRecord(TaskType.CastleTrainCampSnatch, 1);
            TryBonusTrain(role, response);
            var extra = new DData("campid", train.Camp, "seat", train.Seat);
            if (sign)
            {
                TryStartTrain(train, response);
                role.AddTaskRecord(TaskType.CastleTrainCampStart, 1);
                role.AddThemeProg(ThemeType.PERSONAL_CASTLECAMP, 1);
            }
            // details also carries s as true, and the log call passes true where START_BATTLE
            // passes isWin.
            var details = new DData("campid", train.Camp, "seat", train.Seat, "s", true);
            TA.LogCastleTrialCamp(role.Player, 5, false, true, extra, details, null, null);
            // Returns an empty DData rather than the area reply.
            return new DData();
        }
        #endregion

        /// <summary>
        /// Passes 8100 as the base to the base attribute together with each command's own id.
        /// </summary>
        protected class CommandAttribute : APlayServiceProxy.RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(8100, msgId)
            {
            }
        }
    }
}
