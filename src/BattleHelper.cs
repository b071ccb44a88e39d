/*
 * Runs server-side battle verification. Callers go through QueryBattle or StartJumpBattle, which
 * resolve a check kind and hand a battle record to SendBattle. SendBattle then posts it to a
 * battle server session, awaits a replay result, or awaits one and runs ResponseBattle to compare
 * the client and server outcomes. DealCheckData lifts the server's check data into checkDamage and
 * checkStep keys before that comparison. RunBattle drives a local battle field to completion and
 * always runs its saved end action. The remaining helpers convert frames and time, derive robot
 * names and icons, and build unit lists, tactics strings, display names and staged Fix64 growth
 * values.
 */
using UnityEngine;
using ETModel;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Profiling;

namespace ETHotfix
{
    public static class BattleHelper
    {
        public const int MaxRunTime = 300;

        /// <summary>
        /// Command id for every request that SendBattle posts or sends to a battle server session.
        /// </summary>
        private const ushort ExecuteBattleCmd = 8001;

        /// <summary>
        /// Runs a Battle-kind check with the player's team attached, stores the returned log as
        /// started, and copies the server result into response. Returns null on success and the
        /// error DData otherwise.
        /// </summary>
        public static async ETTask<DData> StartJumpBattle(BattleType battleType, Player player, DData args, DData response)
        {
            DData teamDb = player.GetBattleTeam(battleType);
            args.Set("team", teamDb);

            DData result = await QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            if (!ErrType.IsSuccess(result))
            {
                return result;
            }

            DData logDb = result.QueryData("logDb");
            // The client battle version is overwritten with the server's sbv, or 0 when absent, so
            // the stored log carries a single version.
            logDb.SetLong("cbv", logDb.QueryLong("sbv", 0));
            logDb.SetBoolean("isStart", true);
            player.AddBattleLog(battleType, logDb);

            DData resultDb = result.QueryData("resultDb");
            response.Set("resultDb", resultDb);
            // Null tells the caller the battle succeeded; errors come back as DData.
            return null;
        }

        /// <summary>
        /// Resolves the check kind, has the battle server verify the record when needed, and
        /// returns the log record to store or an error DData. It returns null when no record was
        /// produced and the kind is Direct or Lazy or the request is gm.
        /// </summary>
        public static async ETTask<DData> QueryBattleAuto(BattleType battleType, Player player, DData args, BattleCheckKind battleCheckKind = BattleCheckKind.Default)
        {
            bool gm = args.QueryBoolean("gm");
            // GM requests are refused when the debug component reports GM unavailable; otherwise
            // they skip server verification entirely.
            if (gm && DebugComponentSystem.UnAvalibleGM(SingleComponent<DebugComponent>.Instance))
            {
                return ResponseUtil.CommonError<DData>("Battle_Error");
            }

            DData res = null;
            BaseBattleArgs battleArgs = BaseBattleArgs.Create(battleType, player, args);
            if (battleCheckKind == BattleCheckKind.Default)
            {
                // Default only stands for "let the battle args decide", so the real kind comes
                // from GetBattleCheckKind.
                battleCheckKind = battleArgs.GetBattleCheckKind();
            }
            if (!gm && battleCheckKind != BattleCheckKind.Direct)
            {
                DData battleArgDb = battleArgs.GetBattleRecordDb(true);
                // For Lazy this is fire-and-forget and returns null, so res stays null and the
                // locally built record below is used.
                DData checkResult = await SendBattle(battleType, battleCheckKind, battleArgDb);
                if (checkResult != null && !checkResult.IsSuccess())
                {
                    //比对校验失败
                    if (battleCheckKind != BattleCheckKind.Battle && checkResult.GetErrorDesc() == "Battle_Check_Error")
                    {
                        // The cheat count rises only for a Battle_Check_Error outside Battle kind;
                        // a Battle-kind failure only drops the battle.
                        player.Profile.AddCheatCount(1);
                    }
                    //校验发生了错误，这场比赛可能会丢失
                    player.RemoveBattle(battleType);
                    return checkResult;
                }
                res = checkResult;
            }

            if (res == null)
            {
                //校验模式为立刻返回，在这里生成结果
                if (battleArgs.NeedLog)
                {
                    // Built locally with GetBattleRecordDb(false), unlike the true variant that is
                    // sent to the server.
                    res = battleArgs.GetBattleRecordDb(false);
                }
            }

            if (res != null)
            {
                DData logdb = res;
                // Server replies may wrap the log under logDb, while local records are the log
                // itself; the flags below go into whichever object is the log.
                if (logdb.ContainsKey("logDb"))
                {
                    logdb = logdb.QueryData("logDb");
                }
                // Battle kind keeps the version the server wrote; other kinds take the client's
                // cbv from the request.
                if (battleCheckKind != BattleCheckKind.Battle)
                {
                    logdb.SetLong("cbv", args.QueryLong("cbv"));
                }
                if (gm)
                {
                    logdb.SetBoolean("gm", true);
                }
                if (battleArgs.IsPure)
                {
                    logdb.SetBoolean("isPure", true);
                }
            }

            // A missing result is an error only for kinds that wait on the server; Direct, Lazy
            // and gm requests may return null.
            if (res == null && !gm && battleCheckKind != BattleCheckKind.Direct && battleCheckKind != BattleCheckKind.Lazy)
            {
                return ResponseUtil.CommonError<DData>("Battle_Error");
            }
            return res;
        }

        /// <summary>
        /// Same as QueryBattleAuto but turns a null result into Battle_Error, so callers such as
        /// StartJumpBattle always get a DData.
        /// </summary>
        public static async ETTask<DData> QueryBattle(BattleType battleType, Player player, DData args, BattleCheckKind battleCheckKind = BattleCheckKind.Default)
        {
            DData res = await QueryBattleAuto(battleType, player, args, battleCheckKind);
            if (res == null)
            {
                return ResponseUtil.CommonError<DData>("Battle_Error");
            }
            return res;
        }

        /// <summary>
        /// Player-less variant: it always does a Battle-kind server replay and returns error
        /// replies as they are. It copies cbv from args onto the log unconditionally.
        /// </summary>
        public static async ETTask<DData> QueryBattle(BattleType battleType, DData args)
        {
            DData battleArgDb = BaseBattleArgs.Create(battleType, null, args).GetBattleRecordDb(true);
            DData result = await SendBattle(battleType, BattleCheckKind.Battle, battleArgDb);
            if (result != null && !result.IsSuccess())
            {
                return result;
            }
            if (result != null)
            {
                DData logdb = result;
                if (logdb.ContainsKey("logDb"))
                {
                    logdb = logdb.QueryData("logDb");
                }
                logdb.SetLong("cbv", args.QueryLong("cbv"));
            }
            return result;
        }

        

        /// <summary>
        /// Dispatches a record to the battle server by check kind. Lazy and any kind without a case
        /// return null, Battle returns the raw reply with its check data lifted, and Direct returns
        /// ResponseBattle's verdict.
        /// </summary>
        private static async ETTask<DData> SendBattle(BattleType battleType, BattleCheckKind battleCheckKind, DData args)
        {
            DData team = args.QueryData("team");
            // A record without a team is rejected before anything is sent.
            if (team == null || team.Count == 0)
            {
                return ResponseUtil.CommonError<DData>("Battle_Error");
            }
            args.SetInt("checkKind", (int)battleCheckKind);
            DData result = null;
            switch (battleCheckKind)
            {
                
                case BattleCheckKind.Lazy:
                    {
                        InnerCommand.Post(GetSession(battleType), ExecuteBattleCmd, args);
                        break;
                    }
                
                case BattleCheckKind.Battle:
                    {
                        result = await InnerCommand.Send(GetSession(battleType), ExecuteBattleCmd, args);
                        // Both the nested logDb and the top-level reply are processed because
                        // checkData may sit on either; DealCheckData ignores a null object or a
                        // missing key.
                        DealCheckData(result.QueryData("logDb"));
                        DealCheckData(result);
                        break;
                    }
                case BattleCheckKind.Direct:
                    {
                        result = await InnerCommand.Send(GetSession(battleType), ExecuteBattleCmd, args);
                        // ResponseBattle reads the reply from args.response and compares it
                        // against the client fields still in args.
                        args.SetData("response", result);
                        result = await BattleHelper.ResponseBattle(args);
                        break;
                    }
            }
            return result;
        }
        

        /// <summary>
        /// 对竞技场进行拦截
        /// </summary>
        /// <param name="battleType"></param>
        /// <returns></returns>
        public static Session GetSession(BattleType battleType)
        {
            BattleServerConfig battleServerConfig = null;
            if (battleType == BattleType.GodFall)
            {
                // GodFall spreads requests over the configured battle servers through Polling;
                // every other type uses the single server in App config.
                battleServerConfig = BattleServerConfigCategory.Instance.Polling();
            }
            else
            {
                battleServerConfig = App.Config.BattleServer;
            }
            return App.GetSession(battleServerConfig.InnerIPPort);
        }

        /// <summary>
        /// 执行战斗，返回战斗结果
        /// </summary>
        /// <param name="battle">The battle object.</param>
        /// <returns>Whether battle has encountered an exception.</returns>
        public static async ETTask<bool> RunBattle(BaseBattleField battle, int level = 0, Action<BaseBattleField> overAction = null, Action<bool> action = null)
        {
            // Captured before the try so the finally block can still remove the id.
            long battleId = battle.BattleId;
            bool result = true;
            /* 使用战斗节点广播 软锁超时后清除战斗状态 */
            System.Action endAction = battle.BattleInfo.EndAction;
            // The end action is taken off BattleInfo and cleared so it runs exactly once, from the
            // finally block, even when the battle throws.
            battle.BattleInfo.EndAction = null;
            BattleMgr battleMgr = battle.GetParent<BattleMgr>();
            try
            {
                // A level of 0 means the battle's own configured level is used.
                if (level == 0)
                {
                    level = battle.BattleInfo.Level;
                }

                // Entering and running the server battle are awaited through Executor under the
                // RunBattle label, so their exceptions reach the catch below.
                await Executor.I.Wait(async () =>
                {
                    await battle.EnterBattle(level, true);

                    await battle.BattleInfo.RunBattleServer(overAction);
                }, "RunBattle");
            }
            catch (Exception e)
            {
                Log.Error(e);
                result = false;
            }
            finally
            {
                // The parent manager may be absent; when present, the id is removed whether or not
                // the battle succeeded.
                battleMgr?.RemoveBattleId(battleId);
                /* 使用战斗节点广播 软锁超时后清除战斗状态 */
                endAction?.Invoke();
            }
            //服务器标记战斗处理结束

            action?.Invoke(result);

            // True means no exception was caught, and the action callback received the same value.
            return result;
        }

        /// <summary>
        /// Compares the client's claimed outcome in args with the server replay in args.response
        /// and logs suspected mismatches. For a win/lose disagreement outside stress mode, it
        /// replaces the reply with an error.
        /// </summary>
        public static async ETTask<DData> ResponseBattle(DData args)
        {
            if (args == null)
            {
                return null;
            }
            DData response = args.QueryData("response");
            // Taken out of args so the args dumps written to the log below exclude the reply.
            args.Remove("response");
            string guid = args.QueryString("guid");
            long cVersion = args.QueryLong("cbv");
            long sVersion = args.QueryLong("sbv");
            BattleType battleType = (BattleType)args.QueryInt("type");
            string name = await Api.Figure.GetNameAsync(guid);
            // A missing name only affects the log text.
            if(name == null)
            {
                name = "未知";
            }
            // A failed replay is logged and returned unchanged, without comparing results.
            if (!response.IsSuccess())
            {
                Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}] 服务端-v{sVersion}战斗 [{(args.QueryBoolean("iswin") ? "胜利" : "失败")}]，战斗出错：{ response.GetErrorDesc()}，请检查\n{args}");
            }
            else
            {
                DealCheckData(response);
                // Suspected cheating is logged only when both sides ran the same battle version.
                bool sameVersion = cVersion == sVersion;
                //帮服务器处理一下结果。
                switch (battleType)
                {
                    // Boss damage battles compare the client's fill.damage with the server's
                    // checkDamage. This branch only logs and never rejects the result.
                    case BattleType.DailyBoss:
                    case BattleType.LegionBoss:
                    case BattleType.KuroshioJoy:
                    case BattleType.Kuroshio:
                    case BattleType.CarnivalDungeonBoss:
                    case BattleType.BossRise:
                    case BattleType.BossRelay:
                        {
                            DData fill = args.QueryData("fill");
                            long damage = fill.QueryLong("damage");
                            long checkDamage = response.QueryLong("checkDamage");

                            bool err = damage != checkDamage;
                            string descStr = string.Empty;

                            // DailyBoss also compares the stage reached: client step 3 against
                            // server checkStep 2 is an error even when the damage matches.
                            if(battleType == BattleType.DailyBoss)
                            {
                                int step = fill.QueryInt("step");
                                int checkStep = response.QueryInt("checkStep");

                                err = err || step != checkStep;
                                descStr += $" 阶段：[c:{step}|s:{checkStep}]";
                            }

                            if (err)
                            {
                                if (sameVersion)
                                {
                                    Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}] 服务端-v{sVersion}战斗 伤害：[c:{damage}|s:{checkDamage}] {descStr} ，疑似存在作弊情况，请检查\n{args}");
                                }
                            }
                            break;
                        }
                    default:
                        {
                            // All other battles compare the win flag and the final random seed.
                            bool isWin = args.QueryBoolean("iswin");
                            long fseed = args.QueryLong("fseed");

                            bool checkWin = response.QueryBoolean("iswin");
                            long checkFseed = response.QueryLong("fseed");
                            if (isWin != checkWin || fseed != checkFseed)
                            {
                                // The level shown in the log comes from the server reply and falls
                                // back to the client's checklv when the reply has 0.
                                int lv = response.QueryInt("checklv");
                                if (lv == 0)
                                {
                                    lv = args.QueryInt("checklv");
                                }
                                if (sameVersion)
                                {
                                    Log.Error($"[{name}-{guid}] [{GetBattleName(battleType)}-{lv}] 服务端-v{sVersion}战斗 结果[c:{(isWin ? "胜" : "败")}|s:{(checkWin ? "胜" : "败")}] 结束随机种子：[c:{fseed}|s:{checkFseed}]，疑似存在作弊情况，请检查\n{args}");
                                }
                                // Only a win/lose disagreement rejects the battle; a seed mismatch
                                // alone is just logged. The error code separates a same-version
                                // mismatch (Battle_Check_Error) from a version difference
                                // (Battle_Check_Version).
                                if (isWin != checkWin && !App.Options.IsStressMode)
                                {
                                    return ResponseUtil.CommonError<DData>(sameVersion ? "Battle_Check_Error" : "Battle_Check_Version");
                                }
                            }
                            break;
                        }
                }
            }
            return response;
        }

        /// <summary>
        /// Moves server check data out of checkData into flat keys and removes checkData. For
        /// example, checkData with damage 1200 and step 0 becomes checkDamage 1200 and no
        /// checkStep, because values that are not positive are dropped.
        /// </summary>
        public static void DealCheckData(DData result)
        {
            string keyStr = "checkData";
            if (result == null || !result.ContainsKey(keyStr))
            {
                return;
            }
            DData checkData = result.QueryData(keyStr);
            result.Remove(keyStr);
            long damage = checkData.QueryLong("damage");
            int step = checkData.QueryInt("step");
            if(step > 0)
            {
                result.Add("checkStep", step);
            }
            if(damage > 0)
            {
                result.SetLong("checkDamage", damage);
            }
        }

        /// <summary>
        /// Appends the race label for ids 1 to 7 to the given prefix; any other race returns the
        /// prefix unchanged.
        /// </summary>
        public static string GetRaceLogType(int race, string type = "")
        {
            switch (race)
            {
                case 1:
                    {
                        type += "神圣灵域";
                        break;
                    }
                case 2:
                    {
                        type += "弥亚城邦";
                        break;
                    }
                case 3:
                    {
                        type += "自然誓约";
                        break;
                    }
                case 4:
                    {
                        type += "天空之屿";
                        break;
                    }
                case 5:
                    {
                        type += "暗影之隙";
                        break;
                    }
                case 6:
                    {
                        type += "熔铁之盟";
                        break;
                    }
                case 7:
                    {
                        type += "异界来客";
                        break;
                    }
            }
            return type;
        }

        public static string GetRobotName(long actorId)
        {
            return UserNameLibraryCategory.Instance.GetRandomName(actorId);
        }

        public static int GetRobotIcon(long actorId)
        {
            // RandomX is obtained from the actor id and disposed by the using block. The icon is
            // 30001 plus an index below min(44, maxId - 30001), so a max id of 30020 gives icons
            // 30001 to 30019.
            using (RandomX rd = RandomX.Get(actorId))
            {
                int max = FigureItemConfigCategory.Instance.GetMaxId(1) - 30001;
                int iconCount = Mathf.Min(44, max);
                int rdIndex = rd.Next(iconCount);
                return 30001 + rdIndex;
            }
        }

        public static int GetRobotFrame(long actorId)
        {
            // Every robot gets the same frame id.
            return 36001;
        }
        /// <summary>
        /// 时间转刷新帧数
        /// </summary>
        /// <param name="distTime">时间ms</param>
        /// <returns></returns>
        public static int Time2Frame(float distTime)
        {
            // Scales by 100, truncates to int, then integer-divides by 20: 1.0 gives 100 / 20 = 5
            // frames and 0.37 gives 37 / 20 = 1.
            return (int)(distTime * 100) / 20;
        }

        /// <summary>
        /// 刷新帧数换算成时间
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public static float Frame2Time(int frame)
        {
            // Inverse of Time2Frame up to truncation: 5 frames give 1.0, while 0.37 comes back as
            // 0.2.
            return frame * 0.2f;
        }

        /// <summary>
        /// Builds battle unit records from a team config: deep copies of its SlotInfos, plus a
        /// castle unit at CastleSlot when Castle is positive. Returns null for a null config and an
        /// empty list when there are no units.
        /// </summary>
        public static List<DData> ExchangeDb(TeamConfig teamConfig, int level = 0)
        {
            List<DData> unitInfo = null;
            if (teamConfig != null)
            {
                List<DData> slotInfoList = teamConfig.Other.QueryDataList("SlotInfos", false);
                unitInfo = new List<DData>();
                if (slotInfoList != null)
                {
                    for (int k = 0; k < slotInfoList.Count; k++)
                    {
                        DData unitDb = new DData();
                        unitDb.CopyDeeply(slotInfoList[k], true);
                        unitInfo.Add(unitDb);
                    }
                }

                if (teamConfig.Castle > 0)
                {
                    DData unitDb = new DData();
                    unitDb.Set("UnitId", teamConfig.Castle);
                    // A positive level argument overrides the team level, and only for the castle.
                    unitDb.Set("Level", level > 0 ? level : teamConfig.Level);
                    unitDb.Set("Slot", TeamData.CastleSlot);
                    unitInfo.Add(unitDb);
                }

                // Units whose Level is 0 inherit teamConfig.Level when that is positive; units
                // with their own level keep it.
                for (int j = 0; j < unitInfo.Count; j++)
                {
                    DData unitDb = unitInfo[j];
                    if (teamConfig.Level > 0 && unitDb.QueryInt("Level") == 0)
                    {
                        unitDb.Set("Level", teamConfig.Level);
                    }
                }
            }
            return unitInfo;
        }

        /// <summary>
        /// Computes the maximum damage, suffering and cure across the self and enemy lists together
        /// and stores them on data. The init flag makes repeat calls do nothing.
        /// </summary>
        public static void RefreshDamageDb(DData data)
        {
            if (data.QueryBoolean("init"))
            {
                return;
            }
            data.SetBoolean("init", true);
            List<DamageInfo> allies = data.QueryList<DamageInfo>("self");
            List<DamageInfo> enemies = data.QueryList<DamageInfo>("enemy");
            // Starting at 0 means an empty list, or one with no positive values, yields 0.
            long maxDamage = 0;
            long maxSuffer = 0;
            long maxCure = 0;
            for (int j = 0; j < allies.Count; j++)
            {
                DamageInfo damageInfo = allies[j];
                if (damageInfo.Damage > maxDamage)
                {
                    maxDamage = damageInfo.Damage;
                }
                if (damageInfo.Suffer > maxSuffer)
                {
                    maxSuffer = damageInfo.Suffer;
                }
                if (damageInfo.Cure > maxCure)
                {
                    maxCure = damageInfo.Cure;
                }
            }
            for (int j = 0; j < enemies.Count; j++)
            {
                DamageInfo damageInfo = enemies[j];
                if (damageInfo.Damage > maxDamage)
                {
                    maxDamage = damageInfo.Damage;
                }
                if (damageInfo.Suffer > maxSuffer)
                {
                    maxSuffer = damageInfo.Suffer;
                }
                if (damageInfo.Cure > maxCure)
                {
                    maxCure = damageInfo.Cure;
                }
            }
            data.Set("maxDamage", maxDamage);
            data.Set("maxSuffer", maxSuffer);
            data.Set("maxCure", maxCure);
        }

        /// <summary>
        /// Player and Enemy swap; every other camp maps to Other.
        /// </summary>
        public static BattleCamp EnemyCamp(this BattleCamp battleCamp)
        {
            switch(battleCamp)
            {
                case BattleCamp.Player:
                    return BattleCamp.Enemy;
                case BattleCamp.Enemy:
                    return BattleCamp.Player;
            }
            return BattleCamp.Other;
        }

        public static List<bool> GetTacticsList(PlayerProfile profile)
        {
            List<bool> tacticsList = new List<bool>();
            // One entry per TacticsSet value, in the order Enum.GetValues returns them.
            foreach (TacticsSet e in Enum.GetValues(typeof(TacticsSet)))
            {
                tacticsList.Add(profile.GetTactics((int)e));
            }
            return tacticsList;
        }

        public static List<bool> GetTacticsList(string str)
        {
            List<bool> tacticsList = new List<bool>();
            if (!string.IsNullOrEmpty(str))
            {
                foreach (string value in str.Split(','))
                {
                    // Unparsable entries fall back to 0 from TryParse and become false, so "1,x,2"
                    // gives true, false, true; a null or empty string gives an empty list.
                    int.TryParse(value, out int v);
                    tacticsList.Add(v != 0);
                }
            }
            return tacticsList;
        }

        /// <summary>
        /// Inverse of the string overload: true, false, true becomes "1,0,1"; a null or empty list
        /// gives an empty string.
        /// </summary>
        public static string GetTacticsLog(List<bool> list)
        {
            if (list == null || list.Count <= 0)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append($"{(list[i]? 1 : 0)}");
                if (i != list.Count - 1)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Battle types not listed here fall back to the enum member name.
        /// </summary>
        public static string GetBattleName(BattleType battleType)
        {
            string res = string.Empty;
            switch (battleType)
            {
                case BattleType.Normal:
                    res = "主线";
                    break;
                case BattleType.Ladder:
                    res = "竞技场";
                    break;
                case BattleType.Tower:
                    res = "黑潮之路";
                    break;
                case BattleType.SecretMap:
                    res = "秘境";
                    break;
                case BattleType.DailyBoss:
                    res = "魔物入侵";
                    break;
                case BattleType.RaceTower:
                    res = "联合作战";
                    break;
                case BattleType.Lode:
                    res = "矿脉挑战";
                    break;
                case BattleType.Trial:
                    res = "试炼山谷";
                    break;
                case BattleType.ThemeHero:
                    res = "活动英雄副本";
                    break;
                case BattleType.CarnivalDungeon:
                    res = "嘉年华小丑大作战";
                    break;
                case BattleType.ThemeDisplay:
                    res = "且试身手";
                    break;
                case BattleType.ExercisePve:
                    res = "战斗演武pve";
                    break;
                case BattleType.ExercisePvp:
                    res = "战斗演武pvp";
                    break;
                case BattleType.Duel:
                    res = "切磋";
                    break;
                case BattleType.LegionWar:
                    res = "军团战";
                    break;
                case BattleType.LegionWarRaid:
                    res = "军团战突袭";
                    break;
                case BattleType.RallyMatch:
                    res = "拉力赛擂台";
                    break;
                default:
                    res = battleType.ToString();
                    break;
            }
            return res;
        }

        /// <summary>
        /// 获取侵蚀增长值
        /// cur为当前层数，values为阶段表
        /// </summary>
        /// <param name="cur"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static Fix64 GetErosionValue(int cur, Fix64[] values)
        {
            // The table must hold threshold/value pairs; a null table, one shorter than 2 or one
            // of odd length yields zero.
            if (values == null || values.Length < 2 || values.Length % 2 != 0)
            {
                return Fix64.zero;
            }

            Fix64 addValue = Fix64.zero;
            // Scanning from the last pair backwards, the first threshold not above cur wins. With
            // values 1,5,10,8: cur 12 gives 8, cur 4 gives 5, and cur 0 gives zero.
            for(var i = values.Length - 1; i >= 0; i -= 2)
            {
                Fix64 layer = values[i - 1];
                if (cur >= layer)
                {
                    addValue = values[i];
                    break;
                }
            }
            return addValue;
        }

        /// <summary>
        /// Accumulates a per-day value over staged day bands on top of initValue, caps it at
        /// maxValue, and decays it passCount times by downValue. It zeroes the result when it falls
        /// below minValue; a max or min of zero or less turns that bound off.
        /// </summary>
        public static Fix64 GetBlessValue(int stayDay, Fix64[] values, int passCount, Fix64 downValue, Fix64 minValue, Fix64 maxValue, Fix64 initValue)
        {
            if (values == null || values.Length < 2 || values.Length % 2 != 0)
            {
                return Fix64.zero;
            }

            Fix64 resValue = initValue;     //当前祝福值
            // Walking the bands from the last, the days at or past a band's threshold earn that
            // band's value, and stayDay then drops below the threshold so each day counts once.
            // With values 1,2,5,3, stayDay 7 and init 0, band 5 adds 3*3 = 9 and leaves 4 days,
            // band 1 adds 4*2 = 8, total 17.
            for (var i = values.Length - 1; i >= 0; i -= 2)
            {
                int lv = values[i - 1].int_value;
                Fix64 v = values[i];

                if (stayDay >= lv)
                {
                    resValue += (stayDay - lv + 1) * v;
                    stayDay = lv - 1;
                }
            }

            if(maxValue > Fix64.zero && resValue > maxValue)
            {
                resValue = maxValue;
            }
            Fix64 ten = Fix64.New(10);
            if (resValue > Fix64.zero && passCount > 0)
            {
                for(int i = 0; i < passCount; i++)
                {
                    resValue *= downValue;
                    // Keeps one decimal place through int_value: 17 with downValue 0.5 gives 8.5,
                    // then 4.25, which is stored as 4.2.
                    resValue = (resValue * ten).int_value / ten;
                    // Falling below a positive minimum ends the decay at zero.
                    if(minValue > Fix64.zero && resValue < minValue)
                    {
                        resValue = Fix64.zero;
                        break;
                    }
                }
            }

            // Repeated here so results that skip the decay loop (passCount 0 or a value not above
            // zero) are still held to the minimum.
            if (minValue > Fix64.zero && resValue < minValue)
            {
                resValue = Fix64.zero;
            }
            return resValue;
        }
    }
}
