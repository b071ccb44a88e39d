/*
 * Extension methods on ThemeComponent serve themed-event requests and the purchase flow for them.
 * Each carnival command reads its theme from the role by the request's id and runs a Check*
 * validator that returns an error string or null. Only after that does it change theme state,
 * replying with an error or the exported bonus. Init restores saved data and then builds one
 * handler per theme config into Handlers, which GetHandler, RefreshState and OnEnterWorld rely on;
 * Opening holds just the handlers currently open. Payments pass through Charge, which picks
 * ProcessReby or GiveBonus, while Consume and Refund later complete or reverse what GiveBonus
 * granted, with gift id 0 on an upgradable theme marking the upgrade purchase.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// Draws num times after validation; DoDraw also receives
        /// CommonConfig.CarnivalDrawExtraItems, and a false result becomes Data_Error. The granted
        /// items are read back through role.ExportBonus rather than returned by DoDraw.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DRAW(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalDraw>(args.QueryInt("id"));
            int drawTimes = args.QueryInt("num");
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalDraw(self, role, theme, drawTimes);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            if (!await DoDraw(self, role, theme, drawTimes, CommonConfig.CarnivalDrawExtraItems))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return role.ExportBonus();
        }

        /// <summary>
        /// Starts a card round at the given level after validation; level 3 additionally counts a
        /// join in JoinTimes.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_START(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalCard>(args.QueryInt("id"));
            int level = args.QueryInt("level");
            
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalCardStart(self, role, theme, level);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            if (level == 3)
            {
                theme.JoinTimes++;
            }
            // TryBalance(true) runs before Generate, so it works on the state left from the
            // previous round, not on the new board; its return value is ignored here.
            theme.TryBalance(true);
            theme.Generate(level);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Checks the pair of flipped cards lhs and rhs, updates streak, score and collection
        /// counters, then decides whether the round continues or is balanced.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_VERIFY(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalCard>(args.QueryInt("id"));
            int lhs = args.QueryInt("lhs");
            int rhs = args.QueryInt("rhs");
            
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalCardVerify(self, role, theme, lhs, rhs);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            // A zero on either side is handled as a miss: the streak resets and no score is given.
            if (lhs == 0 || rhs == 0)
            {
                theme.SerialTimes = 0;
            }
            else
            {
                // Both positions map to a pool id; equal ids mean a matching pair, and lhsPoolId
                // alone then selects the pool config.
                int lhsPoolId = theme.GetCardValue(lhs);
                int rhsPoolId = theme.GetCardValue(rhs);

                if (lhsPoolId != rhsPoolId)
                {
                    theme.SerialTimes = 0;
                }
                else
                {
                    // Both cards are marked finished before scoring, and MaxSerialTimes keeps the
                    // best streak seen so far.
                    theme.SetCardFinish(lhs);
                    theme.SetCardFinish(rhs);
                    theme.SerialTimes++;
                    if (theme.SerialTimes > theme.MaxSerialTimes)
                    {
                        theme.MaxSerialTimes = theme.SerialTimes;
                    }
                    CarnivalCardPoolConfig config = CarnivalCardPoolConfigCategory.Instance.Get(lhsPoolId);
                    // Timing cards extend the time by 5 instead of counting toward the daily and
                    // total per-type card tallies; both kinds still score below.
                    if(config.IsTiming)
                    {
                        theme.TryAddTime(5);
                    }
                    else
                    {
                        theme.AddDailyCardNum(config.Type, 1);
                        theme.AddTotalCardNum(config.Type, 1);
                    }
                    
                    // The streak indexes the bonus table, clamped to its last entry. Example: with
                    // a 4-entry table and SerialTimes 6, no is 3, so a card with Score 10 adds 10
                    // + CarnivalCardScorePlus[3] to Score, DailyScore and TotalScore alike.
                    int no = Math.Min(theme.SerialTimes, CommonConfig.CarnivalCardScorePlus.Length - 1);
                    int dScore = config.Score + CommonConfig.CarnivalCardScorePlus[no];
                    theme.Score += dScore;
                    theme.DailyScore += dScore;
                    theme.TotalScore += dScore;
                }
            }
            // Level is captured before TryBalance so the reply reports the level that was being
            // played even if balancing changes it.
            int level = theme.Level;
            DData data = new DData();
            // On level 3, TryContinue is tried first; when it succeeds the round goes on and no
            // balance is attempted. Otherwise TryBalance(false) decides, and if it returns false
            // the reply is an empty DData.
            if (theme.Level == 3 && theme.TryContinue())
            {
                data.Set("continue", true);
            }
            else if (theme.TryBalance(false))
            {
                data.Set("level", level);
                data.Set("finish", true);
                data.Set("bonus", role.ExportBonus());
            }
            return data;
        }

        /// <summary>
        /// Balances the current card round on request with TryBalance(true); level, finish and
        /// bonus are set only when balancing returns true, otherwise an empty DData is returned.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalCard>(args.QueryInt("id"));
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalCardBalance(self, role, theme);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            int level = theme.Level;
            DData data = new DData();
            if (theme.TryBalance(true))
            {
                data.Set("level", level);
                data.Set("finish", true);
                data.Set("bonus", role.ExportBonus());
            }
            return data;
        }

        /// <summary>
        /// Buys extra card attempts after validation; each costs 50 diamonds, so num 3 spends 150
        /// diamonds, logged under the theme config's name, before BuyTimes rises by 3.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_CARD_BUY_TIMES(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalCard>(args.QueryInt("id"));
            int buyTimes = args.QueryInt("num");
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalCardBuy(self, role, theme, buyTimes);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            ThemesConfig config = theme.GetConfig();
            int costDiamond = buyTimes * 50;
            role.UseDiamond(costDiamond, config.Name);

            theme.BuyTimes += buyTimes;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Prepares a dungeon battle at stage no and returns a fresh seed the client must echo back
        /// when jumping; stage 9 selects the boss battle type, any other value the normal one.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<CarnivalDungeon>(args.QueryInt("id"));
            int no = args.QueryInt("no");
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalDungeonStart(self, role, theme, no);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }
            long seed = IdGenerater.GenerateId();
            // Battle fill data carries the theme id and stage. Both branches also store the theme
            // id under CarnivalDungeon in Player.Other, because CMD_CARNIVAL_DUNGEON_BALANCE takes
            // no id and finds the theme through that key.
            role.Player.AddBattleFills(no == 9 ? BattleType.CarnivalDungeonBoss : BattleType.CarnivalDungeon, new DData("cpt", theme.ID, "lv", no));
            if (no == 9)       //boss
            {
                role.Player.Other.SetInt("CarnivalDungeon", theme.ID);
                role.Player.AddBattle(BattleType.CarnivalDungeonBoss, seed);
            }
            else        //background
            {
                role.Player.Other.SetInt("CarnivalDungeon", theme.ID);
                role.Player.AddBattle(BattleType.CarnivalDungeon, seed);
            }
            return new DData("seed", seed);
        }

        /// <summary>
        /// Skips a dungeon battle instead of playing it; it needs unlock 123 and the same start
        /// validation as a battle, then further matching checks before BattleHelper.StartJumpBattle
        /// fills the response.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_JUMP(this ThemeComponent self, Role role, DData args)
        {
            if (!role.IsUnlock(123))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var theme = role.GetTheme<CarnivalDungeon>(args.QueryInt("id"));
            int no = args.QueryInt("no");
            //字符串表示发生错误，null表示验证通过
            string error = CheckCarnivalDungeonStart(self, role, theme, no);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            Player player = role.Player;

            BattleType battleType;
            // Stage 9 maps to the boss type and also requires the degree argument to equal
            // ProgValue; for either type the seed must then equal the one stored for that battle
            // type by the battle command.
            if (no == 9)
            {
                battleType = BattleType.CarnivalDungeonBoss;

                //在boss战挡位不一致的情况下防止跳过boss战
                if (theme.ProgValue != args.QueryInt("degree"))
                {
                    return ResponseUtil.CommonError("Battle_NotMatch");
                }
            }
            else
            {
                battleType = BattleType.CarnivalDungeon;
            }
            //在切关的情况下，防止提前跳战斗
            if (args.QueryLong("seed") != player.GetBattleSeed(battleType))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            DData response = new DData();
            // A non-null jumpError is returned as the whole reply; otherwise response holds what
            // StartJumpBattle wrote into it.
            var jumpError = await BattleHelper.StartJumpBattle(battleType, player, args, response);
            if (jumpError != null)
            {
                return jumpError;
            }
            return response;
        }

        /// <summary>
        /// Settles a dungeon battle. Losses, and wins whose theme no longer exists, just remove the
        /// battle and return isWin with no bonus; wins are checked against the stored theme id and
        /// the expected stage before any reward.
        /// </summary>
        public static async ETTask<DData> CMD_CARNIVAL_DUNGEON_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            int no = args.QueryInt("no");
            bool isWin = args.QueryBoolean("isWin");
            DData result = new DData("isWin", isWin);
            BattleType battleType = no == 9 ? BattleType.CarnivalDungeonBoss : BattleType.CarnivalDungeon;
            Player player = role.Player;
            if (isWin)
            {
                //战斗数据校验
                int themeId = role.Player.Other.QueryInt("CarnivalDungeon", 0);
                // A missing or non-positive CarnivalDungeon value means no theme id was stored for
                // this battle, so the result is refused.
                if (themeId <= 0)
                {
                    return player.CommonError(battleType, "Battle_NotMatch");
                }
                ThemesConfig config = ThemesConfigCategory.Instance.Get(themeId);
                CarnivalDungeon theme = role.GetTheme<CarnivalDungeon>(themeId);
                if (theme != null)
                {
                    // ProgValue2 is the stage expected next; a different no means the progress has
                    // moved on and the result is refused. Normal-stage wins raise it by one, so
                    // stages settle strictly in order.
                    if (theme.ProgValue2 != no)
                    {
                        return player.CommonError(battleType, "Activity_Refreshed");
                    }
                    // For jumps the battle data stored by the jump is used; otherwise, or when
                    // none is stored, BattleHelper.QueryBattleAuto supplies it. A failing result
                    // is returned as the error, while a null result leaves battleDb null so the
                    // checks below fall back to client values.
                    DData battleDb = args.QueryBoolean("isJump") ? player.GetBattleDb(battleType) : null;
                    if (battleDb == null)
                    {
                        battleDb = await BattleHelper.QueryBattleAuto(battleType, player, args);
                        if (battleDb != null && !ErrType.IsSuccess(battleDb))
                        {
                            return player.CommonError(battleType, battleDb);
                        }
                    }

                    if (battleType == BattleType.CarnivalDungeonBoss)
                    {
                        // Server-checked damage takes priority; the client-sent damage is used
                        // only when battleDb is null.
                        long damage = battleDb?.QueryLong("checkDamage") ?? args.QueryLong("damage");

                        CarnivalDungeonConfigCategory category = theme.GetCategory() as CarnivalDungeonConfigCategory;
                        // Every not-yet-claimed reward tier of the group chosen by ProgValue is
                        // paid once damage reaches its threshold. Example: thresholds 1000, 5000
                        // and 20000 with damage 6000 pay the first two tiers, and a later 25000
                        // pays only the third.
                        List<CarnivalDungeonConfig> configGrp = category.GetGroup(theme.ProgValue).Configs;
                        foreach (CarnivalDungeonConfig bossConfig in configGrp)
                        {
                            if (theme.IsBonused(bossConfig.Id))
                            {
                                continue;
                            }
                            if (damage >= bossConfig.Damage)
                            {
                                role.Player.GiveBonus(bossConfig.GetBonusInfos(), config.Name);
                                theme.SetBonused(bossConfig.Id, true);
                            }
                        }
                        // MaxDamage keeps only the highest damage recorded.
                        if (damage > theme.MaxDamage)
                        {
                            theme.MaxDamage = damage;
                        }
                    }
                    else      //background
                    {
                        // With no battle data the client's isWin stands unchecked; otherwise the
                        // stored iswin must agree with it.
                        if (battleDb != null && battleDb.QueryBoolean("iswin") != isWin)
                        {
                            return player.CommonError(battleType, "Battle_NotMatch");
                        }
                        // The stage bonus comes from the group chosen by theme.GetGroup in the
                        // theme config's third category, and ProgValue2 then advances to the next
                        // stage.
                        int group = theme.GetGroup();
                        CarnivalDungeonLevelConfig levelConfig = config.GetCategory3<CarnivalDungeonLevelConfigCategory>().GetGroup(group);
                        role.Player.GiveBonus(levelConfig.GetBonusInfos(), config.Name);
                        theme.ProgValue2++;
                    }
                    // The exported bonus is added only when a theme was found.
                    result.Add("bonus", role.ExportBonus());
                }
            }
            // The battle record is removed on every path that reaches this line, losses included.
            player.RemoveBattle(battleType);
            return result;
        }

        /// <summary>
        /// Handles a cross-server rank settlement for theme id; the error names IThemeRankHandler
        /// both when the id has no handler and when its handler is not a rank handler.
        /// </summary>
        public static async ETTask<DData> CMD_CS2G_THEME_RANK_BALANCE(this ThemeComponent self, DData args)
        {
            int themeId = args.QueryInt("id");
            var handler = self.GetRankHandler(themeId);
            if (handler == null)
            {
                return ResponseUtil.CommonError("IThemeRankHandler");
            }
            long date = args.QueryLong("date");
            long time = args.QueryLong("time");
            List<RankRecord> list = args.QueryList<RankRecord>("list");

            // A null list skips DoRankBonus but the settlement is still logged, with date and time
            // formatted as yyyyMMddHHmmss, and Success is returned.
            if (list != null)
            {
                handler.DoRankBonus(list, time, date);
            }
            Log.Event("跨服活动排行", $"[{DateMgr.Game.GetTimeDesc(date, "yyyyMMddHHmmss")}-{DateMgr.Game.GetTimeDesc(time, "yyyyMMddHHmmss")}]" +
                $"{handler.Name}跨服活动排行奖励已发放。");
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Restore runs first, then LoadHandlers rebuilds Handlers with reload false.
        /// </summary>
        public static async ETTask Init(this ThemeComponent self)
        {
            await Restore(self);
            LoadHandlers(self, false);
        }

        /// <summary>
        /// Saves every module concurrently: each SaveAsync task is added to one MultiTask and all
        /// are awaited together before the MultiTask is disposed.
        /// </summary>
        public static async ETTask Unload(this ThemeComponent self)
        {
            using (MultiTask task = MultiTask.Create())
            {
                foreach (ThemeModule module in self.Modules.Values)
                {
                    task.Add(module.SaveAsync());
                }
                await task.Run();
            }
        }

        /// <summary>
        /// Synchronous counterpart of Unload that saves each module in turn with Save.
        /// </summary>
        private static void Scan(this ThemeComponent self)
        {
            foreach (ThemeModule module in self.Modules.Values)
            {
                module.Save();
            }
        }

        /// <summary>
        /// The Conditional attribute drops calls to this method from builds without DEBUG defined,
        /// so clearing modules happens only in debug builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug_Clear(this ThemeComponent self)
        {
            foreach (ThemeModule module in self.Modules.Values)
            {
                module.Clear();
            }
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="self"></param>
        /// <param name="taskReceiver">要执行的委托方法</param>
        public static void Register(this ThemeComponent self, Action<Role, int, int, int> taskReceiver)
        {
            // Receivers are combined into a multicast delegate; adding the same method twice makes
            // it run twice per invocation.
            self.TaskReceivers += taskReceiver;
        }

        /// <summary>
        /// Clear(false) empties state first, then a name-to-type map of every AThemeHandler
        /// subclass lets each theme config pick its handler by name, falling back to Theme_Common
        /// when none is set. Dictionary.Add throws on a repeated type name or config id, and the
        /// indexer throws when the named type is absent.
        /// </summary>
        private static void LoadHandlers(this ThemeComponent self, bool reload = false)
        {
            self.Clear(false);

            Dictionary<string, Type> handlerTypes = new Dictionary<string, Type>();
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(AThemeHandler)))
            {
                handlerTypes.Add(type.Name, type);
            }

            foreach (ThemesConfig conf in ThemesConfigCategory.Instance.Values)
            {
                string handlerType = conf.GetHandlerType() ?? "Theme_Common";
                AThemeHandler handler = Activator.CreateInstance(handlerTypes[handlerType]) as AThemeHandler;
                // The handler is stored before Initialize runs, so code reached from Initialize
                // can already find it by config id.
                self.Handlers.Add(conf.Id, handler);
                handler.Initialize(conf, reload);
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public static IThemeHandler GetHandler(this ThemeComponent self, int id)
        {
            return self.Handlers.TryGetValue(id, out IThemeHandler value) ? value : null;
        }

        /// <summary>
        /// Returns null both for an unknown id and for a handler that is not a T; GetRankHandler
        /// below applies the same rule to IThemeRankHandler.
        /// </summary>
        public static T GetHandler<T>(this ThemeComponent self, int id) where T : class
        {
            return self.Handlers.TryGetValue(id, out IThemeHandler value) ? value as T : null;
        }

        public static IThemeRankHandler GetRankHandler(this ThemeComponent self, int id)
        {
            return self.Handlers.TryGetValue(id, out IThemeHandler value) ? value as IThemeRankHandler : null;
        }

        public static ThemeModule GetModule(this ThemeComponent self, string type)
        {
            return self.Modules.GetValue(type);
        }

        /// <summary>
        /// Keeps Opening in step with IsOpening: an open handler is added or overwritten under its
        /// id, a closed one is removed, and removing an absent id does nothing.
        /// </summary>
        public static void RefreshState(this ThemeComponent self, IThemeHandler handler)
        {
            if (handler.IsOpening())
            {
                self.Opening[handler.ID] = handler;
            }
            else
            {
                self.Opening.Remove(handler.ID);
            }
        }

        /// <summary>
        /// On entering the world, each theme the role holds whose id is not open is stopped through
        /// its handler, or removed when no handler exists for it; then each open handler syncs the
        /// role.
        /// </summary>
        public static void OnEnterWorld(this ThemeComponent self, Role role)
        {
            List<Theme> themeCache = null;
            // Closed themes are collected first so that Stop and RemoveTheme, which may change
            // role.Themes, do not run while that collection is being enumerated; the list is
            // allocated only when one is found.
            foreach (Theme theme in role.Themes.Values)
            {
                if (!self.Opening.ContainsKey(theme.ID))
                {
                    themeCache ??= new List<Theme>();
                    themeCache.Add(theme);
                }
            }
            if (themeCache != null)
            {
                foreach (Theme theme in themeCache)
                {
                    IThemeHandler handler = self.GetHandler(theme.ID);
                    if (handler != null)
                    {
                        handler.Stop(role, theme);
                    }
                    else
                    {
                        role.RemoveTheme(theme);
                    }
                }
            }
            foreach (KeyValuePair<int, IThemeHandler> pair in self.Opening)
            {
                pair.Value.Sync(role);
            }
        }

        /// <summary>
        /// Does nothing when no handler exists for id.
        /// </summary>
        public static void Refresh(this ThemeComponent self, Role role, int id)
        {
            self.GetHandler(id)?.Sync(role);
        }

        /// <summary>
        /// Routes a payment: when CheckCharge returns an error for this gift, ProcessReby handles
        /// it; otherwise GiveBonus grants the purchase. The receipt is passed by ref so GiveBonus
        /// can change its flags for the caller.
        /// </summary>
        public static void Charge(this ThemeComponent self, Role role, int themeId, ChargeConfig product
            , ref PayReceipt receipt, string logFrom)
        {
            if (self.CheckCharge(role, themeId, receipt.GiftId) != null)
            {
                ProcessReby(self, role, themeId, product, receipt, logFrom);
                return;
            }
            GiveBonus(self, role, themeId, product, ref receipt, logFrom);
        }

        /// <summary>
        /// Handles a payment that failed CheckCharge. While the role still holds the theme or its
        /// config can upgrade, or when the gift config cannot be found,
        /// ChargeComponent.ProcessRebuy takes over.
        /// </summary>
        private static void ProcessReby(this ThemeComponent self, Role role, int themeId, ChargeConfig product
            , in PayReceipt receipt, string logFrom)
        {
            Theme theme = role.GetTheme(themeId);
            var themeConfig = ThemesConfigCategory.Instance.Get(themeId);
            string themeName = themeConfig?.Name;
            if (theme != null || ThemesConfigCategory.Instance.CanUpgrade(themeId))
            {
                SingleComponent<ChargeComponent>.Instance.ProcessRebuy(role, product, receipt, themeName, logFrom);
                return;
            }
            var config = themeConfig?.GetCategory()?.GetConfig(receipt.GiftId);
            if (config == null)
            {
                SingleComponent<ChargeComponent>.Instance.ProcessRebuy(role, product, receipt, themeName, logFrom);
                return;
            }

            // Otherwise the gift's bonus is granted anyway: mail-shipped receipts go through
            // ChargeComponent.SendBonus under the gift's name, others are mailed to the role and
            // logged with LogCharge.
            if (receipt.ShipViaMail)
            {
                themeName = config.Name;
                SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, receipt, config.GetBonusInfos()
                    , themeName, logFrom);
            }
            else
            {
                role.SendBonus(config.GetBonusInfos(), ActivitiesConfig.GetMailTitle(config.Name)
                    , ActivitiesConfig.GetMailOverflow(config.Name), logFrom: logFrom);
                self.LogCharge(role, themeId, receipt.GiftId);
            }
        }

        /// <summary>
        /// Grants a purchase. Gift id 0 on an upgradable theme is the upgrade: it sets IsBuyVip
        /// when the receipt ships via mail and IsVip otherwise, then gathers name and bonus by
        /// theme type. Any other gift id is granted from that gift's config.
        /// </summary>
        private static void GiveBonus(this ThemeComponent self, Role role, int themeId, ChargeConfig product
            , ref PayReceipt receipt, string logFrom)
        {
            Theme theme = role.GetTheme(themeId);
            int giftId = receipt.GiftId;
            if (giftId == 0 && theme.CanUpgrade())
            {
                if (receipt.ShipViaMail)
                {
                    theme.IsBuyVip = true;
                }
                else
                {
                    theme.IsVip = true;
                }

                string themeName = null;
                List<BonusInfo> bonusInfos = null;

                // Type cases are tested in order and the first match wins. The blind box case
                // sends its own reward and leaves themeName and bonusInfos null, so nothing more
                // is sent below; the default case sets only the name.
                switch (theme)
                {
                    case ThemeBlindBox _:
                        BonusBlinkBox(role, theme, product, ref receipt, logFrom);
                        break;
                    case ThemeWeekCard _:
                        (themeName, bonusInfos) = BonusWeekCard(role, theme);
                        break;
                    case ThemeDailyGift _:
                        (themeName, bonusInfos) = BonusDailyGift(role, theme);
                        break;
                    case ThemeHeroDraw themeDraw:
                        (themeName, bonusInfos) = BonusThemeDraw(role, themeDraw, receipt);
                        break;
                    case SpringVip springVip:
                        (themeName, bonusInfos) = BonusSpringVip(role, theme, receipt);
                        break;
                    case IceSnowVip iceSnowVip:
                        (themeName, bonusInfos) = BonusIceSnowVip(role, theme, receipt);
                        break;
                    case SpringOutingVip springOutingVip:
                        (themeName, bonusInfos) = BonusSpringOutingVip(role, theme, receipt);
                        break;
                    case ThemeVip themeVip:
                        (themeName, bonusInfos) = BonusThemeVip(role, theme, receipt);
                        break;
                    default:
                        themeName = theme.GetConfig()?.Name;
                        break;
                }

                // Mail-shipped receipts go to ChargeComponent.SendBonus even with no bonus list,
                // as long as a name exists; direct delivery needs a non-empty list.
                if (themeName != null || (bonusInfos != null && bonusInfos.Count > 0))
                {
                    if (receipt.ShipViaMail)
                    {
                        SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, receipt, bonusInfos, themeName, logFrom);
                    }
                    else if (bonusInfos != null && bonusInfos.Count > 0)
                    {
                        role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(themeName), ActivitiesConfig.GetMailOverflow(themeName), logFrom: logFrom);
                    }
                }
            }
            else
            {
                List<BonusInfo> bonusInfos = null;

                // The gift config supplies the bonus; most cases also record the purchase in the
                // theme's progress, which Refund later reverses.
                ThemeConfig config = theme.GetConfig(giftId);
                switch (theme)
                {
                    case ThemeMixed themeMixed:
                        bonusInfos = config.GetVipBonusInfos();
                        theme.AddProgress(giftId, 1);
                        break;
                    case ThemeFrontGift themeFrontGift:
                        bonusInfos = BonusFrontGift(role, theme, receipt, config);
                        break;
                    case ThemeCustomGift themeCustomGift:
                        {
                            bonusInfos = new List<BonusInfo>();
                            bonusInfos.AddRange(config.GetBonusInfos());
                            // The custom gift pays its base bonus plus one chosen bonus for each
                            // custom slot, numbered 1 to Custom.Length; slots with no choice add
                            // nothing. Example: three slots with slot 2 unset pay the base plus
                            // slots 1 and 3.
                            int count = config.Custom.Length;
                            for (int i = 1; i <= count; i++)
                            {
                                BonusInfo bonus = themeCustomGift.GetCustomBonus(giftId, i);
                                if (bonus != null)
                                {
                                    bonusInfos.Add(bonus);
                                }
                            }
                            theme.AddProgress(giftId, 1);
                            break;
                        }
                    case ThemeLevelVip themeLevelVip:
                        bonusInfos = BonusSpringLevelPass(role, theme, giftId, receipt);
                        break;
                    default:
                        bonusInfos = config.GetBonusInfos();
                        // Sell-once gifts set a bonus flag for the gift id; other gifts count one
                        // more purchase in progress. Refund undoes exactly this choice.
                        if (theme.IsSellOnce())
                        {
                            Theme.BonusFlag.Set(theme, giftId, true);
                        }
                        else
                        {
                            theme.AddProgress(giftId, 1);
                        }
                        break;
                }

                if (bonusInfos != null && bonusInfos.Count > 0)
                {
                    if (receipt.ShipViaMail)
                    {
                        SingleComponent<ChargeComponent>.Instance.SendBonus(role, product, receipt, bonusInfos, config.Name, logFrom);
                    }
                    else
                    {
                        role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(config.Name), ActivitiesConfig.GetMailOverflow(config.Name), logFrom: logFrom);
                    }
                }
            }
            // Direct deliveries are logged here, while mail-shipped receipts are logged when
            // Consume runs. Because the receipt is by ref, a blind box purchase that BonusBlinkBox
            // switched off mail shipping is logged here too.
            if (!receipt.ShipViaMail)
            {
                self.LogCharge(role, themeId, giftId);
            }
        }

        /// <summary>
        /// Completes a mail-shipped purchase once it is consumed. An expired theme is still logged
        /// and an error written. The upgrade sets IsVip, clears IsBuyVip and applies the
        /// type-specific consume step; other gifts need a step only for front gifts and level VIP.
        /// </summary>
        public static void Consume(this ThemeComponent self, Role role, int themeId, in PayReceipt receipt)
        {
            int giftId = receipt.GiftId;
            Theme theme = role.GetTheme(themeId);
            if (theme == null)
            {
                self.LogCharge(role, themeId, giftId);
                role.LogError($"{nameof(ThemeComponentSystem.Consume)}主题活动({themeId}/{giftId})已过期");
                return;
            }

            if (giftId == 0 && theme.CanUpgrade())
            {
                theme.IsVip = true;
                theme.IsBuyVip = false;
                switch (theme)
                {
                    case ThemeDailyGift _:
                        break;
                    case ThemeHeroDraw themeDraw:
                        ConsumeThemeDraw(role, themeDraw);
                        break;
                    case SpringVip _:
                        ConsumeSpringVip(role, theme);
                        break;
                    case IceSnowVip iceSnowVip:
                        ConsumeIceSnowVip(role, theme);
                        break;
                    case SpringOutingVip springOutingVip:
                        ConsumeSpringOutingVip(role, theme);
                        break;
                }
            }
            else
            {
                switch (theme)
                {
                    case ThemeFrontGift _:
                        ConsumeFrontGift(role, theme, giftId, true);
                        break;
                    case ThemeLevelVip _:
                        ConsumeLevelVip(role, theme, giftId, true);
                        break;
                }
            }
            self.LogCharge(role, themeId, giftId);
        }

        /// <summary>
        /// Reverses a purchase. The upgrade refund calls RefundDailyGift before clearing IsBuyVip,
        /// because RefundDailyGift acts only while IsBuyVip is still true.
        /// </summary>
        public static void Refund(this ThemeComponent self, Role role, int themeId, in PayReceipt receipt)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null)
            {
                return;
            }
            int giftId = receipt.GiftId;
            if (giftId == 0 && theme.CanUpgrade())
            {
                switch (theme)
                {
                    case ThemeDailyGift dailyGift:
                        RefundDailyGift(role, theme);
                        break;
                }
                theme.IsBuyVip = false;
                return;
            }
            if (theme is ThemeFrontGift themeFrontGift)
            {
                RefundFrontGift(role, themeFrontGift);
                return;
            }
            // Mirrors the default grant: the sell-once flag is cleared, otherwise one purchase is
            // taken off progress.
            if (theme.IsSellOnce())
            {
                Theme.BonusFlag.Set(theme, giftId, false);
            }
            else
            {
                theme.SubProgress(giftId, 1);
            }
        }

        /// <summary>
        /// The week card reward comes from the week card config referenced by the theme config's
        /// RefConfig, whose name also serves as the theme name.
        /// </summary>
        private static (string themeName, List<BonusInfo> bonusInfos) BonusWeekCard(Role role, Theme theme)
        {
            ThemeWeekCardConfig weekConfig = ThemeWeekCardConfigCategory.Instance.Get(theme.GetConfig().RefConfig);
            return (themeName: weekConfig.Name, bonusInfos: weekConfig.GetBonusInfos());
        }

        /// <summary>
        /// Pairs the theme config's name with the theme's GetUpgradeBonus list.
        /// </summary>
        private static (string themeName, List<BonusInfo> bonusInfos) BonusDailyGift(Role role, Theme theme)
        {
            ThemesConfig config = theme.GetConfig();
            List<BonusInfo> bonusInfos = theme.GetUpgradeBonus();
            return (themeName: config.Name, bonusInfos: bonusInfos);
        }

        /// <summary>
        /// Acts only for an upgrade bought via mail (IsBuyVip) and takes one unit of progress off
        /// every non-free config, keyed by its No.
        /// </summary>
        private static void RefundDailyGift(Role role, Theme theme)
        {
            if (theme.IsBuyVip)
            {
                foreach (KeyValuePair<int, ThemeConfig> pair in theme.GetConfigs())
                {
                    if (!pair.Value.IsFree())
                    {
                        theme.SubProgress(pair.Value.No, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Direct deliveries add the extra VIP draws at once; mail-shipped ones get them from
        /// Consume, so the draws are added once per purchase. The bonus comes from sub-config 0 and
        /// is null when that config is missing.
        /// </summary>
        private static (string themeName, List<BonusInfo> bonusInfos) BonusThemeDraw(Role role, ThemeHeroDraw theme, in PayReceipt receipt)
        {
            if (!receipt.ShipViaMail)
            {
                ConsumeThemeDraw(role, theme);
            }
            ThemesConfig config = theme.GetConfig();
            ThemeConfig subConfig = theme.GetConfig(0);
            return (themeName: config.Name, bonusInfos: subConfig?.GetBonusInfos());
        }

        private static void ConsumeThemeDraw(Role role, ThemeHeroDraw theme)
        {
            // Adds to VipDrawTimes rather than setting it, so each call grants the draws again.
            theme.VipDrawTimes += theme.GetVipBonusDrawTimes();
        }

        /// <summary>
        /// Grants one blind box prize right away. A mail-shipped receipt is switched to direct
        /// delivery and reported as consumed, and the VIP flags just set by GiveBonus are cleared
        /// so the box can be bought again.
        /// </summary>
        private static void BonusBlinkBox(Role role, Theme theme, ChargeConfig product, ref PayReceipt receipt, string logFrom)
        {
            if (receipt.ShipViaMail)
            {
                receipt.ShipViaMail = false;
                SingleComponent<ChargeComponent>.Instance.NotifyConsumed(role, receipt);
            }
            receipt.HideMagic = true;
            theme.IsVip = false;
            theme.IsBuyVip = false;
            // ProgValue counts boxes bought; prizes are drawn only while it is at most the highest
            // config No. Example: with maxNo 5 the fifth purchase still draws, the sixth gets
            // nothing.
            theme.ProgValue++;

            ThemeConfigCategory category = theme.GetCategory();
            int maxNo = category.GetMaxNo();
            if (theme.ProgValue <= maxNo)
            {
                // Only configs not yet bonused can be won, picked with Worth as the weight, and
                // the winner is marked bonused so later boxes skip it.
                List<ThemeConfig> bonusing = new List<ThemeConfig>();
                for (int i = 1; i <= maxNo; i++)
                {
                    if (!theme.IsBonused(i))
                    {
                        bonusing.Add(category.GetConfig(i));
                    }
                }
                if (bonusing.Count > 0)
                {
                    ThemeConfig result = RandomX.I.Select(bonusing, v => v.Worth);
                    if (result != null)
                    {
                        theme.SetBonused(result.No, true);
                        List<BonusInfo> bonusInfos = result.GetBonusInfos();

                        if (bonusInfos != null && bonusInfos.Count > 0)
                        {
                            ThemesConfig themeConfig = theme.GetConfig();
                            role.SendBonus(bonusInfos, ActivitiesConfig.GetMailTitle(themeConfig.Name)
                                , ActivitiesConfig.GetMailOverflow(themeConfig.Name), logFrom: logFrom, boxNo: 1);
                        }
                        // The extra message carries the won No and the receipt's IsFakePay flag.
                        role.AddExtraMessage(92, result.No, receipt.IsFakePay);
                    }
                }
            }
        }
    }
}
