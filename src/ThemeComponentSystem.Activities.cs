using ETModel;
using System.Collections.Generic;
using System;
using System.Linq;

namespace ETHotfix
{
#if UNITY_EDITOR || ENABLE_TDANALYTICS
    public static partial class ThemeComponentSystem
    {
        public static async ETTask<DData> CMD_THEME_WISH_DRAW(this ThemeComponent self, Role role, DData args)
        {
            ThemeWishDraw theme = role.GetTheme<ThemeWishDraw>(args.QueryInt("id"));
            int num = args.QueryInt("num");

            string error = CheckWishDraw(self, role, theme, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            bool isFree = CostWishDraw(role, theme, num);
            ThemesConfig themeConfig = theme.GetConfig();

            List<WishDrawPropConfig> configs = WishDrawPropConfigCategory.Instance.GetPool(theme.ID, theme.ProgValue);

            //保底处理
            Dictionary<int, int> guards = null;
            for (int i = 0; i < configs.Count; i++)
            {
                if (configs[i].ItemFirstGuardTimes > 0 && !theme.CheckFirstItemGuard(configs[i].Index))
                {
                    guards ??= new Dictionary<int, int>();
                    guards.Add(configs[i].Index, configs[i].ItemFirstGuardTimes);
                }
            }

            //抽取次数
            Dictionary<int, int> drawTimes = new Dictionary<int, int>();
            int index;
            for (index = 0; index < configs.Count; index++)
            {
                WishDrawPropConfig config = configs[index];
                if (config.Threshold > 0 || config.Index == 0)
                {
                    drawTimes.Add(index, theme.GetDrawTimes(index + 1));
                }
            }

            WishDrawHeroConfig heroConfig = WishDrawHeroConfigCategory.Instance.GetConfig(theme.ID, theme.ProgValue);
            string sessionid = RadixHelper.UID(IdGenerater.GenerateId());
            int[] heroIds = new int[] { heroConfig.Hero };

            string log = string.Empty;
            switch (themeConfig.ThemeId)
            {
                case 30:
                    log = "p7";
                    break;
                case 31:
                    log = "p8";
                    break;
                case (int)ThemeID.WishDrawTimes:
                    log = "p9";
                    break;
            }

            int[] cards = new int[num];
            int[] keys = new int[num];

            int progAfter = theme.ProgValue2;
            var totalTimes = theme.ProgValue3;

            int guardTimes = heroConfig.GuradTimes;
            for (int i = 0; i < num; i++)
            {
                int lastHeroGuardTimes = theme.LastHeroGuardTimes;
                int progBefore = progAfter;

                bool isTenGuard = false;
                WishDrawPropConfig wpc = null;
                progAfter++;
                if (progAfter >= guardTimes)
                {
                    wpc = configs[0];

                }
                else
                {
                    //优先处理物品保底
                    if (guards != null)
                    {
                        foreach (var kvp in guards)
                        {
                            if (totalTimes + i + 1 >= kvp.Value && !theme.CheckFirstItemGuard(kvp.Key))
                            {
                                wpc = configs[kvp.Key];
                                break;
                            }
                        }
                    }

                    if (wpc == null)
                    {
                        //必中前幸运
                        int lucky = lastHeroGuardTimes != 0 && lastHeroGuardTimes < 40 ? 0 : 1;

                        wpc = RandomX.I.Select<WishDrawPropConfig>(configs, (p, j) => p.Index != 0 ? (p.Threshold > 0 && drawTimes[j] < p.Threshold ? drawTimes[j] * p.Weight / p.Threshold : p.Weight) : ((p.HeroThreshold > 0 && drawTimes[j] < p.HeroThreshold && totalTimes > p.HeroThreshold) ? 0 : ((drawTimes[j] < (guardTimes / 1.8f)) ? (int)(p.Weight / 3.5f) * lucky : (drawTimes[j] <= (guardTimes - 20) ? p.Weight : (p.Weight * 7)))));
                    }
                }

                foreach (int key in drawTimes.Keys)
                {
                    drawTimes[key]++;
                }

                if (drawTimes.ContainsKey(wpc.Index))
                {
                    drawTimes[wpc.Index] = 0;
                }

                if (wpc.Index == 0)
                {
                    theme.LastHeroGuardTimes = progAfter;
                    progAfter = 0;
                }

                //标记抽中物品的保底已触发
                if (wpc.ItemFirstGuardTimes > 0 && !theme.CheckFirstItemGuard(wpc.Index))
                {
                    theme.SetFirstItemGuard(wpc.Index);
                }

                cards[i] = wpc.Index;
                int drawId = wpc.Index == 0 ? heroConfig.Hero : wpc.ItemId;
                int drawNum = wpc.Num > 0 ? wpc.Num : 1;
                if (wpc.IsRandom)
                {
                    role.UseBox(drawId, drawNum, themeConfig.Name, out Dictionary<int, int> itemDic);
                    if (itemDic.Count == 1)
                    {
                        drawId = itemDic.First().Key;
                        drawNum = itemDic.First().Value;
                    }
                    else
                    {
                        Log.Error($"抽取到错误物品{drawId},{drawNum}");
                    }
                }
                else
                {
                    role.GiveBonus(drawId, drawNum, themeConfig.Name, 1);
                }
                keys[i] = drawId;
                if (wpc.IsBroadcast)
                {
                    HornType hornType = wpc.Index == 0 ? HornType.WishDraw2 : HornType.WishDraw;
                    if (LogRecordType.IsZoneServerRecord(log))
                    {
                        Api.Horn.SendZone(hornType, role.Name, themeConfig.Id, drawId, drawNum);
                    }
                    else
                    {
                        Api.Horn.SendDist(hornType, role.Name, themeConfig.Id, drawId, drawNum);
                    }

                    Api.LogRecord.SendServer(log, themeConfig.Id, role.Name, drawId, drawNum);
                }

                TA.LogDraw(role.Player, sessionid, 99, num, heroIds, i + 1, drawId, isTenGuard, progBefore, progAfter, isFree);
            }

            int[] itemInfo = themeConfig.GetItems();
            DData result = new DData();
            if (itemInfo.Length >= 2)
            {
                if (itemInfo[1] > 0)
                {
                    role.GiveBonus(itemInfo[1], num * 10, themeConfig.Name, 1);
                    result.SetInt("item", itemInfo[1]);
                    result.SetInt("num", num * 10);
                }
            }

            theme.ProgValue2 = progAfter;
            foreach (var kvp in drawTimes)
            {
                theme.SetDrawTimes(kvp.Key + 1, kvp.Value);
            }
            theme.ProgValue3 += num;
            TryInsertRank(self, role, theme, theme.ProgValue3, 0);

            result.Set("cards", cards);
            result.Set("keys", keys);
            return result;
        }

        #region 神使的圣光祈愿
        public static async ETTask<DData> CMD_THEME_SHAPE_DRAW(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            ThemeWishDraw theme = role.GetTheme<ThemeWishDraw>(themeId);
            int num = args.QueryInt("num");

            string error = CheckWishDraw(self, role, theme, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            bool isFree = CostWishDraw(role, theme, num);
            ThemesConfig themeConfig = theme.GetConfig();
            List<WishDrawPropConfig> configs = WishDrawPropConfigCategory.Instance.GetPool(theme.ID, theme.ProgValue);
            List<WishDrawPropConfig> tenGuardConfigs = new List<WishDrawPropConfig>();
            //抽取次数
            Dictionary<int, int> drawTimes = new Dictionary<int, int>();
            int index;
            for (index = 0; index < configs.Count; index++)
            {
                WishDrawPropConfig config = configs[index];
                if (config.Threshold > 0 || config.Index == 0)
                {
                    drawTimes.Add(index, theme.GetDrawTimes(index + 1));
                }

                if (config.IsTenGuard)
                {
                    tenGuardConfigs.Add(config);
                }
            }

            WishDrawHeroConfig heroConfig = WishDrawHeroConfigCategory.Instance.GetConfig(themeId, theme.ProgValue);
            string sessionid = RadixHelper.UID(IdGenerater.GenerateId());
            int[] heroIds = new int[] { heroConfig.Hero };

            string log = string.Empty;
            // 增加10次抽卡英雄id
            int tenHeroId = 0;
            switch (themeConfig.ThemeId)
            {
                case 181: // 神使的圣光祈愿(第一次神使轮换神格)
                    log = "p23";
                    tenHeroId = 183;
                    break;
                case 196: // 神使的圣光祈愿(第二次神使轮换神格)
                    log = "p24";
                    tenHeroId = 198;
                    break;
            }

            int[] cards = new int[num];
            int[] keys = new int[num];

            int progAfter = theme.ProgValue2;
            var totalTimes = theme.ProgValue3;

            int tenGuardProp = theme.TenGuardProp;
            int guardTimes = heroConfig.GuradTimes;

            for (int cardIdx = 0; cardIdx < num; cardIdx++)
            {
                int progBefore = progAfter;
                // 圣光祈愿抽取
                var wpc = DrawHelper.DrawThemeShape(themeId, heroConfig.Hero, guardTimes, drawTimes, tenGuardConfigs, ref progAfter, ref totalTimes, ref tenGuardProp, out bool isTenGuard, RandomX.I);

                cards[cardIdx] = wpc.Index;
                int drawId = wpc.Index == 0 ? heroConfig.Hero : wpc.ItemId;
                int drawNum = wpc.Num > 0 ? wpc.Num : 1;
                if (wpc.IsRandom)
                {
                    role.UseBox(drawId, drawNum, themeConfig.Name, out Dictionary<int, int> itemDic);
                    if (itemDic.Count == 1)
                    {
                        drawId = itemDic.First().Key;
                        drawNum = itemDic.First().Value;
                    }
                    else
                    {
                        Log.Error($"抽取到错误物品{drawId},{drawNum}");
                    }
                }
                else
                {
                    role.GiveBonus(drawId, drawNum, themeConfig.Name, 1);
                }

                keys[cardIdx] = drawId;
                if (wpc.IsBroadcast)
                {
                    if (LogRecordType.IsZoneServerRecord(log))
                    {
                        Api.Horn.SendZone(HornType.WishDraw, role.Name, themeConfig.Id, drawId, drawNum);
                    }
                    else
                    {
                        Api.Horn.SendDist(HornType.WishDraw, role.Name, themeConfig.Id, drawId, drawNum);
                    }

                    Api.LogRecord.SendServer(log, themeConfig.Id, role.Name, drawId, drawNum);
                }

                TA.LogDraw(role.Player, sessionid, 98, num, heroIds, cardIdx + 1, drawId, isTenGuard, progBefore, progAfter, isFree);
            }

            int[] itemInfo = themeConfig.GetItems();
            DData result = new DData();
            if (itemInfo.Length >= 2)
            {
                if (itemInfo[1] > 0)
                {
                    role.GiveBonus(itemInfo[1], num * 10, themeConfig.Name, 1);
                    result.SetInt("item", itemInfo[1]);
                    result.SetInt("num", num * 10);
                }
            }

            theme.ProgValue2 = progAfter;
            theme.TenGuardProp = tenGuardProp;
            foreach (var kvp in drawTimes)
            {
                theme.SetDrawTimes(kvp.Key + 1, kvp.Value);
            }

            theme.ProgValue3 = totalTimes;
            TryInsertRank(self, role, theme, totalTimes, 0);

            // 完成10次抽卡任务
            ThemesConfig tenConfig = themeConfig.Group.GetConfigByType(tenHeroId);
            if (tenConfig != null)
            {
                var tenMission = role.GetTheme(tenConfig.Id);
                if (tenMission != null)
                {
                    tenMission.ProgValue += num;
                }
            }

            result.Set("cards", cards);
            result.Set("keys", keys);
            return result;
        }
        #endregion
        #region 祈愿次数奖励
        public static async ETTask<DData> CMD_THEME_WISH_TIMES_REWARD(this ThemeComponent self, Role role, DData args)
        {
            ThemeWishDraw theme = role.GetTheme<ThemeWishDraw>(args.QueryInt("id"));
            int times = args.QueryInt("times");

            string error = CheckGetWishDrawTimesReward(self, role, theme, times);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            theme.SetBonused(times, true);

            ThemesConfig config = theme.GetConfig();
            WishDrawTimesConfig timesConfig = WishDrawTimesConfigCategory.Instance.GetConfig(theme.ID, times);

            role.GiveBonus(timesConfig.GetBonusInfos(), config.Name, 0);
            return ResponseUtil.Success;
        }
        #endregion
        #region 志向提交
        public static async ETTask<DData> CMD_THEME_ASSIGN_SET(this ThemeComponent self, Role role, DData args)
        {
            ThemeAssign theme = role.GetTheme<ThemeAssign>(args.QueryInt("id"));

            if (args.QueryBoolean("at"))
            {
                int[] items = args.QueryIntArray("items");
                string error = CheckThemeAssignThroneSet(self, role, theme, items);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                theme.Balance();

                theme.Thrones = items;
            }
            else
            {
                int[] items = args.QueryIntArray("items");
                string error = CheckThemeAssignSet(self, role, theme, items);
                if (error != null)
                {
                    return ResponseUtil.CommonError(error);
                }

                theme.Balance();

                theme.Normal = items;
            }

            int prog = theme.ProgValue;
            theme.ProgValue = 0;
            theme.BalanceValue = 0;
            theme.BalanceTime = DateMgr.Game.Now;

            if (prog > 0)
            {
                ThemesConfig config = theme.GetConfig();
                role.GiveBonus(config.GetItem(), prog, config.Name, 0);
            }

            return ResponseUtil.Success;
        }
        #endregion
        #region 志向积累领取
        public static async ETTask<DData> CMD_THEME_ASSIGN_GET(this ThemeComponent self, Role role, DData args)
        {
            ThemeAssign theme = role.GetTheme<ThemeAssign>(args.QueryInt("id"));

            string error = CheckThemeAssignGet(self, role, theme);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            int prog = theme.ProgValue;
            theme.ProgValue = 0;
            theme.BalanceValue = 0;

            ThemesConfig config = theme.GetConfig();
            role.GiveBonus(config.GetItem(), prog, config.Name, 0);

            //志向领取活动
            role.AddThemeProg(53, 1);

            return ResponseUtil.Success;
        }
        #endregion
        #region 展示台对战
        public static async ETTask<DData> CMD_THEME_DISPLAY_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            ThemeDisplay theme = role.GetTheme<ThemeDisplay>(args.QueryInt("id"));
            int cond = args.QueryInt("cond");

            string error = CheckDisplayBattle(self, role, theme, cond);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            role.Player.Other.SetInt("ThemeDisplay", theme.ID);
            role.Player.Other.SetInt("ThemeDisplayBaseChapterConfig", cond);
            long seed = 0L;

            return new DData("seed", seed);
        }
        #endregion

        #region 百分比进度奖励选择
        public static async ETTask<DData> CMD_THEME_PERSENT_SELECT(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            int bonusNo = args.QueryInt("no");
            int bonusGroup = args.QueryInt("group");

            ThemePresent theme = role.GetTheme<ThemePresent>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            if (theme.IsBonused(bonusNo))
            {
                return ResponseUtil.CommonError("Activity_Bonused");
            }

            if (theme.TotalBonused() > 0)
            {
                return ResponseUtil.CommonError("Theme_Bonus_CantChange");
            }

            //确认是否存在
            if (theme.GetConfig().GetCategory2<ThemePresentGroupConfigCategory>().Get(bonusGroup) == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            theme.SetDrawBonus(bonusNo, bonusGroup);
            return await ResponseUtil.SuccessTask();
        }
        #endregion
        #region 百分比进度奖励抽取
        public static async ETTask<DData> CMD_THEME_PERSENT_DRAW(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");

            ThemePresent theme = role.GetTheme<ThemePresent>(themeId);

            string error = theme.CheckPresentDraw();
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            int drawCount = theme.GetDrawCount() + 1;

            IThemePresentDrawConfig drawConfig = theme.GetConfig().GetCategory3<ThemeConfigCategory>().Get(drawCount) as IThemePresentDrawConfig;

            List<IThemePresentConfig> drawables = new List<IThemePresentConfig>();
            foreach (var item in theme.GetConfigs().Values)
            {
                if (!theme.IsBonused(item.No) && drawCount >= item.MinDraw)
                {
                    drawables.Add(item);
                }
            }

            if (drawables.Count <= 0)
            {
                return ResponseUtil.CommonError("Activity_AllBonused");
            }

            IThemePresentConfig config = RandomX.I.Select<IThemePresentConfig>(drawables, (cfg) => cfg.Weight);
            int bonusGroup = theme.GetDrawBonus(config.No);
            ThemePresentGroupConfigCategory groupCategory = theme.GetConfig().GetCategory2<ThemePresentGroupConfigCategory>();
            ThemePresentGroupConfig groupConfig = null;
            if (bonusGroup > 0)
            {
                groupConfig = groupCategory.Get(bonusGroup);
            }
            else
            {
                groupConfig = groupCategory.GetConfig(config.Group, 0);
            }

            theme.SetBonused(config.No, true);
            role.CostItem(drawConfig.DrawItem, drawConfig.DrawNum, theme.GetConfig().Name);
            role.GiveBonus(groupConfig.ItemId, groupConfig.Num, theme.GetConfig().Name, 1);

            DData result = new DData();
            result.Set("no", config.No);
            result.Set("item", groupConfig.ItemId);
            result.Set("num", groupConfig.Num);
            return result;
        }
        #endregion

        #region 神域对战
        public static async ETTask<DData> CMD_THEME_TOHNOTOWER_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            int themeNo = args.QueryInt("no");
            ThemeTohnoTower theme = role.GetTheme<ThemeTohnoTower>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            if (theme.ProgValue2 >= 10)
            {
                return ResponseUtil.CommonError("Theme_TohnoTower_NoBattleCount");
            }

            ThemeConfig config = theme.GetConfig(themeNo);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!theme.CheckTohnoTowerUnlock(themeNo))
            {
                return ResponseUtil.CommonError("Activity_Locked");
            }

            theme.ProgValue2 += 1;

            //创建本次战斗
            long seed = IdGenerater.GenerateId();
            role.Player.AddBattle(BattleType.TohnoTower, seed, TeamType.PlayerBattle, true);
            role.Player.AddBattleFills(BattleType.TohnoTower, new DData("cpt", themeId, "lv", themeNo));
            return new DData("seed", seed);
        }

        public static async ETTask<DData> CMD_THEME_TOHNOTOWER_BATTLE_JUPM(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            int themeNo = args.QueryInt("no");
            ThemeTohnoTower theme = role.GetTheme<ThemeTohnoTower>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            ThemeConfig config = theme.GetConfig(themeNo);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!theme.CheckTohnoTowerUnlock(themeNo))
            {
                return ResponseUtil.CommonError("Activity_Locked");
            }

            //权限检测
            if (args.QueryLong("seed") != role.Player.GetBattleSeed(BattleType.TohnoTower))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            //执行结果验证
            DData response = new DData();
            DData error = await BattleHelper.StartJumpBattle(BattleType.TohnoTower, role.Player, args, response);
            if (error != null)
            {
                return error;
            }

            return response;
        }

        public static async ETTask<DData> CMD_THEME_TOHNOTOWER_WIPE(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            int themeNo = args.QueryInt("no");
            ThemeTohnoTower theme = role.GetTheme<ThemeTohnoTower>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            ThemeConfig config = theme.GetConfig().GetCategory2<ThemeConfigCategory>().GetConfig(themeNo, 0);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            string error = theme.CheckTohnoTowerSweep(themeNo);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            int cost = CommonConfig.ThemeTohnoTowerCost[theme.ProgValue];
            role.UseDiamond(cost, "远野之战");

            role.GiveBonus(config.GetBonusInfos(), theme.GetConfig().Name, 0);

            theme.ProgValue += 1;

            //一键扫荡活动任务
            role.AddThemeProg(59, 1);

            return await ResponseUtil.SuccessTask();
        }
        #endregion
        #region 红包
        public static async ETTask<DData> CMD_THEME_RED_PACKET_SEND(this ThemeComponent self, Role role, DData args)
        {
            ThemeRedPacket theme = role.GetTheme<ThemeRedPacket>(args.QueryInt("id"));

            int packetType = args.QueryInt("p1");
            int clan = args.QueryInt("p2");
            int range = args.QueryInt("p3");
            RedPacketConfig cfg = RedPacketConfigCategory.Instance.Get(packetType);
            if (cfg == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            string error = CheckRedPacketSend(self, role, theme, packetType, range);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            role.Cost(cfg.Id, 1, "发送红包");
            string message = RandomX.I.SelectItem<string>(cfg.RandomKeys);

            RedPacketComponent rpc = RedPacketComponent.Instance;
            string packetid = RedPacketComponentSystem.AddPacket(rpc, role.Guid, role.Name, App.DistId, theme.ID, cfg.Id, clan, range, int.Parse(message));

            if (role.Daily.RedPacketDailyHistory == null)
            {
                role.Daily.RedPacketDailyHistory = new DData();
            }

            role.Daily.RedPacketDailyHistory.Set(DateMgr.Game.Now.ToString(), cfg.Id);
            role.Daily.RedPacketDailyHistory = role.Daily.RedPacketDailyHistory;


            DData result = new DData();
            if (role.Daily.RedPacketDailyTimes < 10)
            {
                result = await RedPacketComponentSystem.TryRewardRedPacket(rpc, role, packetid, range == 4 || range == 5 || range == 3, false);
            }

            return result;
        }

        public static async ETTask<DData> CMD_THEME_RED_PACKET_REWARD(this ThemeComponent self, Role role, DData args)
        {
            ThemeRedPacket theme = role.GetTheme<ThemeRedPacket>(args.QueryInt("id"));
            string packetId = args.QueryString("p1");
            bool only = args.QueryBoolean("p2");

            string error = CheckRedPacketReward(self, role, theme);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            return await RedPacketComponentSystem.TryRewardRedPacket(RedPacketComponent.Instance, role, packetId, only, true);
        }
        #endregion

        #region 鏖战升起的试炼
        /// <summary>
        /// 对boss进行攻击
        /// </summary>
        public static async ETTask<DData> CMD_BOSS_RISE_PLAY(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            var handler = self.GetRankHandler(themeId);
            if (handler == null)
                return ResponseUtil.CommonError("Data_Error");
            BossRiseBattle theme = role.GetTheme<BossRiseBattle>(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            if (!handler.CheckRule())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            //创建本次战斗
            long seed = IdGenerater.GenerateId();
            var response = new DData("seed", seed);
            role.Player.AddBattle(BattleType.BossRise, seed, TeamType.Boss, true);
            role.Player.AddBattleFills(BattleType.BossRise, new DData("cpt", themeId, "lv", handler.Stage));
            theme.ProgValue3 = args.QueryInt("burdensBit");
            var bossInfo = theme.GetBossRiseBattleData(handler.Stage);
            args.SetInt("level", bossInfo.level);
            args.SetInt("boss", bossInfo.boss);
            var error = await BattleHelper.StartJumpBattle(BattleType.BossRise, role.Player, args, response);
            if (error != null)
            {
                return error;
            }
            else
            {
                return response;
            }

        }
        #endregion
    }
#endif
}
