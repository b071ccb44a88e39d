/*
 * Server-side handling for timed in-game themes (events): purchase delivery, rank boards, draws,
 * surprise bonuses and the client command entry points. Each CMD_ method reads its arguments from
 * DData, runs the matching Check method on ThemeComponent and, if that returns null, hands the
 * work to the theme's handler from GetHandler; any non-null string becomes a CommonError reply.
 * The Bonus* and Consume* helpers split payment delivery by receipt.ShipViaMail: when the receipt
 * is not mailed, the purchased perk is applied at once; when it is mailed, the perk is only marked
 * so it can be applied later. Rank methods resolve an IThemeRankHandler per theme id and forward
 * to Api.Rank, mapping dates through the handler.
 */
#define ENABLE_TDANALYTICS

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
#region 消费饰品

        /// <summary>
        /// Raises the ice-snow house's Diamond by 20% using integer math, so fractions are dropped:
        /// 250 becomes 250 + 5000/100 = 300, and 7 becomes 7 + 140/100 = 8. Nothing happens if the
        /// role has no theme of that type, or if that theme is not an IceSnowHouse.
        /// </summary>
        private static void ConsumeIceSnowVip(Role role, Theme theme)
        {
            if (role.GetThemeByType((int)ThemeHandlerType.Dress_IceSnowIcePalace) is IceSnowHouse house)
            {
                house.Diamond += house.Diamond * 20/100;
            }
        }

        private static void ConsumeSpringVip(Role role, Theme theme)
        {
            // Only a present, unexpired appointment theme grants anything; an expired or missing
            // one is skipped silently.
            var appointment = role.GetThemeByType((int)ThemeHandlerType.Dress_SpringAppointment);
            if (appointment != null && !appointment.IsExpired())
            {
                var dict = appointment.GetTasks();
                if (dict != null)
                {
                    // Collects the VIP reward of every task already bonused into one BonusInfos,
                    // so the role gets a single grant instead of one per task.
                    var bonus = BonusInfos.Create();
                    foreach (var pair in dict)
                    {
                        if (appointment.IsTaskBonused(pair.Key))
                        {
                            var c = pair.Value as SpringAppointmentTaskConfig;
                            var bi = BonusInfo.Build(c.VipBonus, c.VipNum);
                            bonus.Add(bi);
                        }
                    }

                    // Grants nothing when no task has been bonused yet, and logs the grant under
                    // the appointment config's name.
                    if (!bonus.IsEmpty)
                    {
                        role.GiveBonus(bonus.Export(), appointment.GetConfig().Name);
                    }
                }
            }
        }

        private static void ConsumeSpringOutingVip(Role role, Theme theme)
        {
            // Uses the same 20% integer bump as ConsumeIceSnowVip, but applies it to the theme
            // found under the spring-outing sprint-car type.
            if (role.GetThemeByType((int)ThemeHandlerType.Dress_SpringOutingSprintCar) is IceSnowHouse house)
            {
                house.Diamond += house.Diamond * 20/100;
            }
        }

        /// <summary>
        /// Returns the theme name plus the bonus list of config 0 (null when that config is
        /// absent). The perk is consumed right away only for receipts that are not shipped by mail.
        /// </summary>
        private static (string, List<BonusInfo>) BonusIceSnowVip(Role role, Theme theme, in PayReceipt receipt)
        {
            var c = theme.GetConfig();
            var t = theme.GetConfig(0);

            if (!receipt.ShipViaMail)
            {
                // 消耗指定的饰品优惠
                ConsumeIceSnowVip(role, theme);
            }

            return (c.Name, t?.GetBonusInfos());
        }

        /// <summary>
        /// Same shape as BonusIceSnowVip; the difference is that the immediate consumption pays out
        /// the appointment's VIP task rewards.
        /// </summary>
        private static (string, List<BonusInfo>) BonusSpringVip(Role role, Theme theme, in PayReceipt receipt)
        {
            var c = theme.GetConfig();
            var t = theme.GetConfig(0);

            if (!receipt.ShipViaMail)
            {
                // 消耗指定的饰品优惠
                ConsumeSpringVip(role, theme);
            }

            return (c.Name, t?.GetBonusInfos());
        }

        /// <summary>
        /// Same shape as BonusIceSnowVip, with the perk applied to the spring-outing theme.
        /// </summary>
        private static (string, List<BonusInfo>) BonusSpringOutingVip(Role role, Theme theme, in PayReceipt receipt)
        {
            var c = theme.GetConfig();
            var t = theme.GetConfig(0);

            if (!receipt.ShipViaMail)
            {
                // 消耗指定的饰品优惠
                ConsumeSpringOutingVip(role, theme);
            }

            return (c.Name, t?.GetBonusInfos());
        }

        /// <summary>
        /// Gives a single item of config.Card only when VER.UseVipFakeItem is on and Card is
        /// positive; otherwise it returns the name with a null list, meaning there are no items to
        /// grant.
        /// </summary>
        private static (string, List<BonusInfo>) BonusThemeVip(Role role, Theme theme, in PayReceipt receipt)
        {
            var c = theme.GetConfig();
            if (VER.UseVipFakeItem && c.Card > 0)
            {
                return (c.Name, new List<BonusInfo> {BonusInfo.Build(c.Card, 1)});
            }

            return (c.Name, null);
        }

#endregion

        private static List<BonusInfo> BonusSpringLevelPass(Role role, Theme theme, int no, in PayReceipt receipt)
        {
            // Mailed receipt: the group `no` is only marked as bought (SetBuyGroupVip) and the
            // level config's rewards are returned for mail delivery. Direct receipt: the group is
            // set at once and the handler pays out immediately, so null is returned.
            if (receipt.ShipViaMail)
            {
                var c = theme.GetConfig(no);
                // 关卡奖励。不队列。
                theme.SetBuyGroupVip(no);
                return c?.GetBonusInfos();
            }
            else
            {
                theme.SetGroupVip(no);
                ConsumeLevelVip(role, theme, no);
                return null;
            }
        }

        private static List<BonusInfo> BonusFrontGift(Role role, Theme theme, in PayReceipt receipt,
            ThemeConfig config)
        {
            // Non-mail purchases add one to the progress of the bought gift slot; mailed ones set
            // IsBuyVip, which RefundFrontGift clears again.
            if (!receipt.ShipViaMail)
            {
                ConsumeFrontGift(role, theme, receipt.GiftId);
            }
            else
            {
                theme.IsBuyVip = true;
            }

            // Hero-boost gifts return the rewards of the specific gift id; every other theme
            // returns the rewards of the config it was given.
            if (theme is ThemeHeroBoostGift heroboostGift)
            {
                return heroboostGift.GetHeroBoostBonus(receipt.GiftId);
            }
            else
            {
                return config.GetBonusInfos();
            }
        }

        /// <summary>
        /// When shipViaMail is true it first clears the IsBuyVip flag set on the mail path of
        /// BonusFrontGift; in both cases it adds 1 to the progress of slot `no`.
        /// </summary>
        private static void ConsumeFrontGift(Role role, Theme theme, int no, bool shipViaMail = false)
        {
            if (shipViaMail)
            {
                theme.IsBuyVip = false;
            }

            theme.AddProgress(no, 1);
        }

        private static void RefundFrontGift(Role role, Theme theme)
        {
            theme.IsBuyVip = false;
        }

        /// <summary>
        /// Mail path: GroupVip is copied into a local, bit `no` is set through the ref call and the
        /// value is written back, then BuyGroupVip is reset to 0. Direct path: the theme's handler
        /// pays out with DoBonus(role, 0), and a missing handler is skipped.
        /// </summary>
        private static void ConsumeLevelVip(Role role, Theme theme, int no, bool shipViaMail = false)
        {
            if (shipViaMail)
            {
                var bits = theme.GroupVip;
                BitsHelper.SetBit(ref bits, no, true);
                theme.GroupVip = bits;
                theme.BuyGroupVip = 0;
            }
            else
            {
                var single = SingleComponent<ThemeComponent>.Instance.GetHandler(theme.GetConfig().Id);
                single?.DoBonus(role, 0);
            }
        }

        /// <summary>
        /// Writes the same theme charge to both the game log and the analytics log (TA), with the
        /// same player, theme id and slot.
        /// </summary>
        private static void LogCharge(this ThemeComponent self, Role role, int themeId, int no)
        {
            LogUtil.LogTheme(role.Player, themeId, no, false, false);
            TA.LogTheme(role.Player, themeId, no);
        }

        public static void AddTaskProg(this ThemeComponent self, Role role, int taskId, int value, int taskArg = 0)
        {
            try
            {
                // Forwards progress to every subscribed receiver; a null delegate means no
                // receivers and nothing happens.
                self.TaskReceivers?.Invoke(role, taskId, value, taskArg);
                // A report for task id 16 is also forwarded as a GardenC task with the same value
                // and argument.
                if (taskId == 16)
                {
                    self.TaskReceivers?.Invoke(role, TaskType.GardenC, value, taskArg);
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown by receivers are logged and swallowed, so a faulty receiver
                // cannot abort the caller's flow.
                Log.Error(e);
            }
        }

#region 排行榜

        /// <summary>
        /// 添加排行榜（不等待结果）
        /// </summary>
        public static void TryInsertRankByType(this ThemeComponent self, Role role, int themePoolId, long score)
        {
            // Looks the theme up by handler type, not by id. A role without that theme is ignored,
            // and the insert runs detached through Coroutine.
            var record = role.GetThemeByType(themePoolId);
            if (record != null)
            {
                TryInsertRankAsync(self, role, record, score).Coroutine();
            }
        }

        /// <summary>
        /// 添加排行榜（不等待结果）
        /// </summary>
        public static void TryInsertRank(this ThemeComponent self, Role role, Theme theme, long score, long rankDate = 0)
        {
            // Fire-and-forget wrapper: the caller continues at once, and failures are only logged
            // by TryInsertRankAsync.
            TryInsertRankAsync(self, role, theme, score, rankDate).Coroutine();
        }

        /// <summary>
        /// 等待添加排行榜
        /// </summary>
        public static async ETTask TryInsertRankAsync(this ThemeComponent self, Role role, Theme theme, long score, long rankDate = 0)
        {
            // A null theme is a no-op. A theme without a rank handler logs an error with its name
            // and id, and no score is written.
            if (theme == null)
            {
                return;
            }

            var handler = self.GetRankHandler(theme.ID);
            if (handler == null)
            {
                Log.Error($"{theme.GetConfig().Name}/{theme.ID}未实现活动排行调度器{nameof(IThemeRankHandler)}");
                return;
            }

            await handler.TryInsertAsync(role, score, rankDate);
        }

        public static void TryIncrementRankScore(this ThemeComponent self, int type, int subType, string guid, long score, long rankDate)
        {
            TryIncrementRankScoreAsync(self, type, subType, guid, score, rankDate).Coroutine();
        }

        public static async ETTask TryIncrementRankScoreAsync(this ThemeComponent self, int type, int subType, string guid, long score, long rankDate)
        {
            // The handler is found by subType, and subType is also used as the config id in the
            // error message, so the two ids are expected to match.
            var handler = self.GetRankHandler(subType);
            if (handler == null)
            {
                var config = ThemesConfigCategory.Instance.Get(subType);
                Log.Error($"{config.Name}/{subType}未实现活动排行调度器{nameof(IThemeRankHandler)}");
                return;
            }

            // The score is incremented only when the handler's CheckRule passes. The date passed
            // in goes through GetRankDate before it reaches the rank service.
            if (handler.CheckRule())
            {
                await Api.Rank.TryIncrementAsync(type, subType, guid, score, handler.GetRankDate(rankDate));
            }
        }
        /// <summary>
        /// 查询活动排行记录
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<RankRecord[]> QueryRankRecordsAsync(this ThemeComponent self, int themeId, int from, int count, long rankDate = 0)
        {
            // Expects themeId to have a registered rank handler, because its RankType and
            // GetRankDate are read directly. The returned task comes from Api.Rank unchanged.
            var handler = self.GetRankHandler(themeId);
            return Api.Rank.QueryRecordsAsync(handler.RankType, themeId, from, count, handler.GetRankDate(rankDate));
        }

        /// <summary>
        /// 查询活动排行榜单
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ETTask<RankMember[]> QueryRankMembersAsync(this ThemeComponent self, int themeId, int from,
            int count, long rankDate = 0)
        {
            // Same lookup as QueryRankRecordsAsync, returning board members instead of records for
            // the given page range from/count.
            var handler = self.GetRankHandler(themeId);
            return Api.Rank.QueryMembersAsync(handler.RankType, themeId, from, count,
                handler.GetRankDate(rankDate));
        }

        /// <summary>
        /// 手动丢弃排行榜
        /// </summary>
        public static void DropRank(this ThemeComponent self, int themeId)
        {
            // Drops the board of one theme for the date GetRankDate(0) maps to; themes without a
            // handler are ignored.
            var handler = self.GetRankHandler(themeId);
            if (handler != null)
            {
                Api.Rank.Drop(handler.RankType, themeId, handler.GetRankDate(0));
            }
        }

        public static void DropRank(this ThemeComponent self)
        {
            // Drops the board of every registered handler that is an IThemeRankHandler with
            // Support true; other handlers are skipped.
            foreach (var pair in self.Handlers)
            {
                if (pair.Value is IThemeRankHandler ranker && ranker.Support)
                {
                    Api.Rank.Drop(ranker.RankType, ranker.ID, ranker.GetRankDate(0));
                }
            }
        }

#endregion

        public static void DoBonus(this ThemeComponent self, Role role, int id, int no)
        {
            // Unknown theme ids do nothing, and the handler's result message is discarded.
            self.GetHandler(id)?.DoBonus(role, no);
        }

        public static void AssignBalance(this ThemeComponent self, Role role, int classId)
        {
            // Every ThemeAssign theme whose Normal or Thrones list contains classId is balanced,
            // so one class can trigger several themes. A null list counts as no match.
            foreach (var entry in role.Themes.Values)
            {
                if (entry is ThemeAssign theme)
                {
                    var normal = theme.Normal;
                    var thrones = theme.Thrones;
                    if ((normal != null && Array.IndexOf(normal, classId) >= 0)
                        || (thrones != null && Array.IndexOf(thrones, classId) >= 0))
                    {
                        theme.Balance(true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false before any cost is taken if the theme config has no draw-prop category.
        /// Otherwise it charges, grants extras and drawn items, updates ProgValue/ProgValue2 and
        /// pushes ProgValue2 to the rank board.
        /// </summary>
        private static async ETTask<bool> DoDraw(this ThemeComponent self, Role role, Theme theme, int num,
            int[] extraItems, int pool = 0, int scoreValue = 1, bool isAsync = false)
        {
            var config = theme.GetConfig();
            var drawConfig = config.GetCategory3<ThemeDrawPropConfigCategory>();

            if (drawConfig == null)
            {
                return false;
            }

            // The pool id is used as the cost item only when the config lists more than one item
            // and pool > 0; otherwise the config's main item is charged.
            var prop = config.GetItems().Length > 1 && pool > 0 ? pool : config.GetItem();
            role.CostItem(prop, num, config.Name);
            theme.ProgValue += num;
            // ProgValue counts draws, and ProgValue2 counts weighted score: 10 draws with
            // scoreValue 3 add 10 and 30.
            theme.ProgValue2 += num * scoreValue;

            var baseItems = config.GetItems();
            // Extra rewards pair extraItems[i] with baseItems[i] up to the shorter length, and
            // non-positive entries are skipped. With num 10, base [A,B] and extras [2,0], the role
            // gets 20 of A and no B.
            var extraItemNum = Math.Min(baseItems.Length, extraItems.Length);
            for (var i = 0; i < extraItemNum; i++)
            {
                if (extraItems[i] <= 0)
                {
                    continue;
                }

                role.GiveBonus(baseItems[i], extraItems[i] * num, config.Name);
            }

            // Draw configs and weights are keyed by the pool, or by the theme id when no pool is
            // given.
            pool = pool > 0 ? pool : theme.ID;
            var drawConfigList = drawConfig.GetConfigs(pool);
            var weights = drawConfig.GetWeights(pool);
            // SelectMulti yields index/count pairs over the weights. Each picked index gives count
            // × that entry's Num of its ItemId, so an entry picked 3 times with Num 5 gives 15.
            foreach (var entry in RandomX.I.SelectMulti(weights, num))
            {
                var drawProp = drawConfigList[entry.Key];
                role.GiveBonus(drawProp.ItemId, entry.Value * drawProp.Num, config.Name);
            }

            // isAsync decides whether the rank insert is awaited before returning or sent
            // detached.
            if (isAsync)
            {
                await self.TryInsertRankAsync(role, theme, theme.ProgValue2);
            }
            else
            {
                self.TryInsertRank(role, theme, theme.ProgValue2);
            }

            return true;
        }

        public static void TryGiveSurpriseBonus(this ThemeComponent self, Role role, int unlockKind, int amount,
            string logFrom,
            int type)
        {
            // Missing or expired themes give nothing. Only the two fireworks types below are
            // handled, and any other type falls through without effect.
            var theme = role.GetThemeByType(type);
            if (theme == null || theme.IsExpired())
            {
                return;
            }

            switch (type)
            {
                case (int) ThemeHandlerType.Dress_IceSnowFireworksWhoWillWin:
                {
                    // Asks the theme for the surprise bonus earned by `amount` fire-crackers and
                    // grants it only when the exported list is non-empty.
                    var bonusInfos = (theme as IceSnowSurprise).GetSurpriseBonus(Prop.FireCracking,
                        amount).Export();
                    if (bonusInfos.Count > 0)
                    {
                        role.GiveBonus(bonusInfos, logFrom);
                    }

                    break;
                }
                case (int) ThemeHandlerType.Dress_SpringOutingFireworksWhoWillWin:
                {
                    // Same handling as the ice-snow case, for the spring-outing fireworks theme.
                    var bonusInfos = (theme as SpringOutingSurprise).GetSurpriseBonus(Prop.FireCracking,
                        amount).Export();
                    if (bonusInfos.Count > 0)
                    {
                        role.GiveBonus(bonusInfos, logFrom);
                    }

                    break;
                }
            }
        }

/// <summary>
///     每个活动都有一个Hander room控制指令路由， signal 指令 acturl 控制类型
/// </summary>
        public static async ETTask<DData> CMD_THEME_BUY(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var no = args.QueryInt("no");
            var num = args.QueryInt("num");
            // CheckBuy runs before GetHandler(id) is used, so the handler call relies on the check
            // having rejected unknown ids.
            var msg = self.CheckBuy(role, id, no, num);
            if (msg != null)
            {
                return msg.CommonError();
            }

            msg = self.GetHandler(id).DoBuy(role, no, num);
            if (msg != null)
            {
                return msg.CommonError();
            }

            // The await only completes synchronously; every path in these commands runs without
            // real suspension.
            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_BONUS(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            // Without "no", every claimable slot reported by CheckBonus is collected into a pooled
            // list and claimed in order.
            if (!args.ContainsKey("no"))
            {
                int count = 0;
                string msg = null;
                var noList = Pools.GetList<int>();
                msg = self.CheckBonus(role, id, ref noList);
                if (msg == null)
                {
                    var handler = self.GetHandler(id);
                    foreach (var no in noList)
                    {
                        // Each slot is checked again before it is claimed, because claiming
                        // earlier slots can change the role's state. The loop stops at the first
                        // check or handler failure.
                        msg = self.CheckBonus(role, id, no);
                        if (msg != null)
                        {
                            break;
                        }

                        msg = handler.DoBonus(role, no);
                        if (msg != null)
                        {
                            break;
                        }

                        count++;
                    }
                }

                // The pooled list is released before any return. The request counts as a success
                // if at least one slot was claimed, even when a later slot failed.
                Pools.Release(noList);
                if (count <= 0)
                {
                    return msg.CommonError();
                }
            }
            else
            {
                // With "no", exactly one slot is checked and claimed.
                var no = args.QueryInt("no");
                var msg = self.CheckBonus(role, id, no);
                if (msg != null)
                {
                    return msg.CommonError();
                }

                msg = self.GetHandler(id).DoBonus(role, no);
                if (msg != null)
                {
                    return msg.CommonError();
                }
            }

            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_TASK(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var isAll = args.QueryBoolean("isAll");
            var isGroup = args.QueryBoolean("isGroup");
            // isAll takes precedence over isGroup. When neither is set, a single task id from
            // "task" is claimed.
            if (isAll)
            {
                var msg = self.CheckBonusTasks(role, id);
                if (msg != null)
                {
                    return msg.CommonError();
                }

                msg = self.GetHandler(id).DoBonusTasks(role);
                if (msg != null)
                {
                    return msg.CommonError();
                }
            }
            else if (isGroup)
            {
                var group = args.QueryInt("group");
                var msg = self.CheckBonusGroupTasks(role, id, group);
                if (msg != null)
                {
                    return msg.CommonError();
                }

                msg = self.GetHandler(id).DoBonusGroupTasks(role, group);
                if (msg != null)
                {
                    return msg.CommonError();
                }
            }
            else
            {
                var task = args.QueryInt("task");
                var msg = self.CheckBonusTask(role, id, task);
                if (msg != null)
                {
                    return msg.CommonError();
                }

                msg = self.GetHandler(id).DoBonusTask(role, task);
                if (msg != null)
                {
                    return msg.CommonError();
                }
            }

            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_SHOP(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var no = args.QueryInt("no");
            var num = args.QueryInt("num");
            // Shop purchases follow the same check-then-handler pattern as CMD_THEME_BUY, with
            // `no` as the shop slot and `num` as the quantity.
            var msg = self.CheckShop(role, id, no, num);
            if (msg != null)
            {
                return msg.CommonError();
            }

            msg = self.GetHandler(id).DoShop(role, no, num);
            if (msg != null)
            {
                return msg.CommonError();
            }

            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_BONUS_FREE(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var no = args.QueryInt("no");
            // Claims the free reward of slot `no` after CheckBonusFree accepts it.
            var msg = self.CheckBonusFree(role, id, no);
            if (msg != null)
            {
                return msg.CommonError();
            }

            msg = self.GetHandler(id).DoFreeBonus(role, no);
            if (msg != null)
            {
                return msg.CommonError();
            }

            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        // 设置新标识
        public static async ETTask<DData> CMD_THEME_SET_NEW(this ThemeComponent self, Role role, DData args)
        {
            // Only sets NewFlag; an unknown theme id returns an error without touching any state.
            var theme = role.GetTheme(args.QueryInt("id"));

            if (theme == null)
            {
                return "".CommonError();
            }

            theme.NewFlag = true;
            await ETTask.CompletedTask;

            return ResponseUtil.Success;
        }

        // 设置通行证进度
        public static async ETTask<DData> CMD_THEME_SET_FAVOR_PASS(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeFavorPass>(args.QueryInt("id"));
            var index = args.QueryInt("index");
            // The check runs before the theme is used, so a null or wrong-typed theme has to be
            // rejected there. After that, ProgValue2 stores the chosen index as pass progress.
            var msg = self.CheckSetFavorPass(theme, index);
            if (msg != null)
            {
                return msg.CommonError();
            }

            theme.NewFlag = true; //new auto
            theme.ProgValue2 = index; // 代表进度

            return ResponseUtil.Success;
        }

        // 英雄毕业纪念册收藏
        public static async ETTask<DData> CMD_THEME_HERO_GRADE_FAVOR(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeHeroGrade>(args.QueryInt("id"));
            var index = args.QueryInt("index");
            var msg = self.CheckSetFavorHeroGrade(theme, index);
            if (msg != null)
            {
                return msg.CommonError();
            }

            // The favor config is looked up by the theme's GroupId; a missing config returns
            // Data_Error after the index has already been validated.
            var config = ThemeHeroFavorConfigCategory.Instance.Get(theme.GetConfig().GroupId);

            if (config == null)
            {
                return "Data_Error".CommonError();
            }

            theme.NewFlag = true; //new auto
            theme.ProgValue2 = index; // 代表进度
            // ProgValue records the HeroPassGrade value of the hero at the chosen index, so it
            // changes whenever the index changes.
            theme.ProgValue = role.GetRecord(Record.HeroPassGrade, config.HeroList[index]);
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_BUY_SCORE(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt("id");
            var theme = role.GetTheme(id);
            var num = args.QueryInt("num");
            string msg = null;
            // ThemeLevelVip themes are validated with the level-score rules and all other themes
            // with the generic score rules; both then use the handler's DoBuyScore.
            if (theme is ThemeLevelVip)
            {
                msg = self.CheckBuyLevelScore(role, theme, num);
            }
            else
            {
                msg = self.CheckBuyScore(role, theme, num);
            }

            if (msg != null)
            {
                return msg.CommonError();
            }

            msg = self.GetHandler(id).DoBuyScore(role, num);
            if (msg != null)
            {
                return msg.CommonError();
            }

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_THEME_HERO_DRAW(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeHeroDraw>(args.QueryInt("id"));
            var times = args.QueryInt("num");
            var msg = self.CheckHeroDraw(role, theme, times);
            if (msg != null)
            {
                return msg.CommonError();
            }

            var free = false;
            var config = theme.GetConfig();
            // A single draw is free once while FreeDraw is unset. Taking it sets the flag, so
            // every later draw is paid.
            if (times == 1 && !theme.FreeDraw)
            {
                free = true;
                theme.FreeDraw = true;
            }
            else
            {
                var prop = config.GetItem();
                // Draw items are used first; diamonds are charged only if the role holds fewer
                // items than `times`, and then the whole batch is paid in diamonds at 270 each.
                if (role.GetItemNum(prop) >= times)
                {
                    role.CostItem(prop, times, config.Name);
                }
                else
                {
                    var cost = times * 270;
                    role.UseDiamond(cost, config.Name);
                    var vipTimes = times;

                    // Paid draws use up the daily quota of 20 first, then LeftDrawTimes, and the
                    // rest is taken from VipDrawTimes. Example: times 10 with 15 daily used costs
                    // 2700; DailyDrawTimes goes to 20 (5 used), LeftDrawTimes 3 goes to 0, and
                    // VipDrawTimes drops by 2.
                    var dailyTimes = 20 - theme.DailyDrawTimes;
                    if (dailyTimes > 0)
                    {
                        var oldTimes = Math.Min(times, dailyTimes);
                        theme.DailyDrawTimes += oldTimes;
                        vipTimes -= oldTimes;
                    }

                    if (vipTimes > 0)
                    {
                        // 活动剩余次数优先使用
                        var themeTimes = Math.Min(vipTimes, theme.LeftDrawTimes);
                        if (themeTimes > 0)
                        {
                            theme.LeftDrawTimes -= themeTimes;
                            vipTimes -= themeTimes;
                        }
                    }

                    if (vipTimes > 0)
                    {
                        theme.VipDrawTimes -= vipTimes;
                    }
                }
            }

            // ProgValue2 and ProgValue hold the normal and special counters passed into the draw.
            // TryDraw updates them in drawParam, and they are written back so the counters carry
            // over between requests.
            var drawParam = new DrawParam(theme.ProgValue2, 20,
                theme.ProgValue, 120, config.RefConfig);
            drawParam.SetExtra(90, HornType.ThemeDraw, free);
            var dict = role.TryDraw(DrawType.Theme, times, ref drawParam, config.Name);
            theme.ProgValue = drawParam.SpecialTimes;
            theme.ProgValue2 = drawParam.NormalTimes;

            // One of the config's second item is added per draw, whether the draw was free or
            // paid.
            role.AddItem(config.GetItem2(), times, config.Name);

            dict.Set("bonus", role.ExportBonus());

            return dict;
        }

        public static async ETTask<DData> CMD_THEME_RANK_THUMB(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeRank>(args.QueryInt("id"));
            var msg = self.CheckRankThumb(role, theme);
            if (msg != null)
            {
                return msg.CommonError();
            }

            // 奖励
            theme.ProgValue++;
            var config = theme.GetConfig();
            role.GiveBonus((int)CurrencyType.Diamond, 30, config.Name);

            return ResponseUtil.Success;
        }

        // 设置心愿抽卡偏好
        public static async ETTask<DData> CMD_THEME_WISH_DRAW_SET(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeWishDraw>(args.QueryInt("id"));
            var wish = args.QueryInt("wish");
            var msg = self.CheckSetWishDraw(role, theme, wish);
            if (msg != null)
            {
                return msg.CommonError();
            }

            // ProgValue stores the chosen wish value after CheckSetWishDraw accepts it.
            theme.ProgValue = wish;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Uses the same payment rules as the cost block of CMD_THEME_HERO_DRAW: one free single
        /// draw, then items, then 270 diamonds per draw split across the daily quota of 20,
        /// LeftDrawTimes and VipDrawTimes. It returns true only when the free draw was used.
        /// </summary>
        private static bool CostWishDraw(Role role, ThemeWishDraw theme, int times)
        {
            var free = false;
            var config = theme.GetConfig();
            if (times == 1 && !theme.FreeDraw)
            {
                free = true;
                theme.FreeDraw = true;
            }
            else
            {
                var prop = config.GetItem();
                if (role.GetItemNum(prop) >= times)
                {
                    role.CostItem(prop, times, config.Name);
                }
                else
                {
                    var cost = times * 270;
                    role.UseDiamond(cost, config.Name);
                    var vipTimes = times;

                    // Example: times 5 with DailyDrawTimes 20 leaves no daily quota. With
                    // LeftDrawTimes 10, all 5 come from it and VipDrawTimes is unchanged.
                    var dailyTimes = 20 - theme.DailyDrawTimes;
                    if (dailyTimes > 0)
                    {
                        var oldTimes = Math.Min(times, dailyTimes);
                        theme.DailyDrawTimes += oldTimes;
                        vipTimes -= oldTimes;
                    }

                    if (vipTimes > 0)
                    {
                        // 活动剩余次数优先使用
                        var themeTimes = Math.Min(vipTimes, theme.LeftDrawTimes);
                        if (themeTimes > 0)
                        {
                            theme.LeftDrawTimes -= themeTimes;
                            vipTimes -= themeTimes;
                        }
                    }

                    if (vipTimes > 0)
                    {
                        theme.VipDrawTimes -= vipTimes;
                    }
                }
            }

            return free;
        }
    }
}
