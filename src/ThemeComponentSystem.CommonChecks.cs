/*
 * Validates player requests against timed themes (activities) before any state changes. Most
 * checks start by resolving the theme and rejecting missing, closed or expired ones, then check
 * theme-specific flags, config unlocks, limits and costs. Many checks return the result of
 * role.CheckBonus, role.CheckCostX or a similar role check, while some return null, string.Empty
 * or a text key directly. Three outcomes recur: null lets the request go ahead, a non-empty key
 * names the refusal, and string.Empty rejects without a key. BettingFastAsync is the one member
 * that writes state: it validates through CheckRallyRushEasy, rebalances the RallyRush bet
 * counters and then hands the votes to the RallyRush module.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MongoDB.Bson;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// Checks a diamond shop purchase of num units of item no. The order matters: expiry first,
        /// then sell-out and purchase limit, then config validity, then diamond cost and finally
        /// reward capacity.
        /// </summary>
        public static string CheckBuy(this ThemeComponent self, Role role, int themeId, int no, int num)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!(theme is IShopPurchasable))
            {
                return string.Empty;
            }
            else if (theme.IsSellout(no))
            {
                return "Activity_Sellout";
            }
            else if (num > 1 && theme.ProgFragValue.Get(theme, no) + num > theme.GetShopLimit(no))
            {
                return "Activity_ShopLimit";
            }

            ThemeConfig config = theme.GetConfig(no);
            // Charge items are not bought with diamonds, so they are rejected here along with
            // missing, locked or non-positive requests.
            if (config == null || num <= 0 || config.IsCharge || !config.IsUnlock(role, theme))
            {
                return string.Empty;
            }
            else if (!role.CheckDiamond(config.Price * num))
            {
                return "NotEnough_Diamond";
            }
            else
            {
                return role.CheckBonus(config.GetFinalBonusInfos());
            }
        }

        /// <summary>
        /// Checks an item-exchange purchase. It differs from CheckBuy in two ways: it pays with
        /// config cost items rather than diamonds, and it always applies the per-item limit through
        /// GetQuantity.
        /// </summary>
        public static string CheckShop(this ThemeComponent self, Role role, int themeId, int no, int num = 1, bool prompt = false)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!(theme is IShopExchangeable))
            {
                return string.Empty;
            }
            ThemeConfig config = theme.GetConfig(no);
            if (config == null || num <= 0 || !config.IsUnlock(role, theme)) 
            {
                return string.Empty;
            }

            string error = null;
            // A shop limit of -1 skips both limit checks, so the purchase is not capped here.
            int shopLimit = theme.GetShopLimit(no);
            if (shopLimit != -1)
            {
                int quantity = theme.GetQuantity(no);
                // Two limit outcomes are kept apart. If the item is already at its limit, the
                // result is "Activity_Shopout". If only the requested amount would exceed the
                // limit, the result is "Activity_ShopLimit". Example: limit 5, quantity 3, num 3
                // gives 6 > 5, so ShopLimit.
                if (quantity >= shopLimit)
                {
                    return "Activity_Shopout";
                }
                else if (quantity + num > shopLimit)
                {
                    return "Activity_ShopLimit";
                }
            }

            // Theme-specific extra limits can refuse the purchase, and any non-null result is
            // returned as is.
            if ((error = theme.CheckShopLimitExt(no)) != null)
            {
                return error;
            }

            // CostItems and CostNums are parallel arrays read at the same index, so CostNums needs
            // at least as many entries as CostItems. Every cost is multiplied by num, and the
            // first item the role cannot afford ends the check.
            int[] itemArray = config.CostItems;
            int[] numArray = config.CostNums;
            for (int i = 0; i < itemArray.Length; i++)
            {
                if ((error = role.CheckCostX(itemArray[i], numArray[i] * num)) != null)
                {
                    return error;
                }
            }

            return role.CheckBonus(config.GetFinalBonusInfos());
        }

        /// <summary>
        /// Checks a claim of the free reward no. It returns null only when the theme is open,
        /// free-rewardable, not yet claimed and the config is unlocked. It does not check reward
        /// capacity.
        /// </summary>
        public static string CheckBonusFree(this ThemeComponent self, Role role, int themeId, int no)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!(theme is IFreeRewardable))
            {
                return string.Empty;
            }
            else if (theme.IsFreeBonused(no))
            {
                return "Activity_Bonused";
            }

            ThemeConfig config = theme.GetConfig(no);
            if (config == null)
            {
                return string.Empty;
            }
            else if (!config.IsUnlock(role, theme))
            {
                return "Activity_NotFinish";
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Convenience overload: passing a null list switches the scan below into "check the first
        /// claimable step" mode.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId)
        {
            List<int> result = null;
            return self.CheckBonus(role, themeId, ref result);
        }

        /// <summary>
        /// Checks sequential play rewards. When result is null, it checks capacity for the first
        /// claimable step only. When result is a list, it appends every claimable step number and
        /// returns null if the list ends up non-empty.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId, ref List<int> result)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!(theme is IPlayRewardable))
            {
                return string.Empty;
            }
            else if (theme is ThemeVip vipTheme)
            {
                // VIP themes have two reward tracks and use their own flags, so they branch before
                // the generic all-claimed test.
                return CheckBonus(role, vipTheme, ref result);
            }
            else if (theme.IsAllBonused())
            {
                return "Activity_AllBonused";
            }

            int maxNo = theme.GetMaxNo();
            // The scan starts at the first unclaimed flag, skips claimed steps and stops at the
            // first unfinished step. Example: claimed {1,2,4}, finished up to 5, maxNo 6 gives a
            // start at 3, adds 3, skips 4, adds 5, then breaks at 6, so the list is [3,5].
            int no = Theme.BonusFlag.FirstFalse(theme, maxNo);
            for (; no <= maxNo; ++no)
            {
                if (theme.IsBonused(no))
                {
                    continue;
                }
                else if (!theme.IsFinish(no))
                {
                    break;
                }
                else if (result == null)
                {
                    // In single-check mode the first claimable step decides the outcome, using its
                    // final bonus infos.
                    return role.CheckBonus(theme.GetConfig(no).GetFinalBonusInfos());
                }
                result.Add(no);
            }
            // "Activity_NoBonus" is also returned in single-check mode when the scan reaches
            // nothing claimable.
            if (result != null && result.Count > 0)
            {
                return null;
            }
            else
            {
                return "Activity_NoBonus";
            }
        }

        /// <summary>
        /// Bulk or single check for a VIP theme. Non-VIP players scan the basic track (BonusFlag,
        /// basic bonus info). VIP players scan the VIP track (VipBonusFlag) but still stop at the
        /// first unfinished step.
        /// </summary>
        private static string CheckBonus(Role role, ThemeVip theme, ref List<int> result)
        {
            if (!theme.IsVip)
            {
                if (theme.IsAllBonused())
                {
                    return "Activity_AllBonused";
                }

                int maxNo = theme.GetMaxNo();
                int no = Theme.BonusFlag.FirstFalse(theme, maxNo);
                for (; no <= maxNo; ++no)
                {
                    if (theme.IsBonused(no))
                    {
                        continue;
                    }
                    else if (!theme.IsFinish(no))
                    {
                        break;
                    }
                    else if (result == null)
                    {
                        return role.CheckBonus(theme.GetConfig(no).GetBasicBonusInfo());
                    }
                    result.Add(no);
                }
            }
            else
            {
                if (theme.IsAllVipBonused())
                {
                    return "Activity_AllBonused";
                }

                int maxNo = theme.GetMaxNo();
                int no = Theme.VipBonusFlag.FirstFalse(theme, maxNo);
                for (; no <= maxNo; ++no)
                {
                    if (theme.IsVipBonused(no))
                    {
                        continue;
                    }
                    else if (!theme.IsFinish(no))
                    {
                        break;
                    }
                    else if (result == null)
                    {
                        // A VIP claim on a step whose basic reward was already taken checks only
                        // the VIP bonus infos. Otherwise it checks the full BonusInfos list.
                        ThemeConfig themeConfig = theme.GetConfig(no);
                        return role.CheckBonus(theme.IsBonused(no) ? themeConfig.GetVipBonusInfos() : themeConfig.GetBonusInfos());
                    }
                    result.Add(no);
                }
            }
            if (result != null && result.Count > 0)
            {
                return null;
            }
            else
            {
                return "Activity_NoBonus";
            }
        }

        /// <summary>
        /// Checks a claim of one specific reward step no. Finishing the step is tested before any
        /// theme-specific branch, so every subtype returns its own unfinished error first.
        /// </summary>
        public static string CheckBonus(this ThemeComponent self, Role role, int themeId, int no)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!(theme is IPlayRewardable))
            {
                return string.Empty;
            }
            else if (!theme.IsFinish(no))
            {
                return theme.GetUnfinishError(no);
            }
            else if (theme is ThemeVip vipTheme)
            {
                return CheckBonus(role, vipTheme, no);
            }
            else if (theme is ThemeWelcomeBackBase welcomeBackTheme && !welcomeBackTheme.IsInStartupState())
            {
                return "Activity_Expired";
            }
            else if (theme is ThemeLevelVip levelVipTheme)
            {
                return CheckBonus(role, levelVipTheme, no);
            }
            else if (theme.IsBonused(no))
            {
                return "Activity_Bonused";
            }
            else
            {
                return role.CheckBonus(theme.GetConfig(no).GetFinalBonusInfos());
            }
        }

        /// <summary>
        /// Single-step VIP check. A non-VIP who already took the basic reward gets
        /// "Activity_NoVip2" rather than "Activity_Bonused". For VIPs the reward set follows the
        /// same basic-claimed rule as the bulk check.
        /// </summary>
        private static string CheckBonus(Role role, ThemeVip theme, int no)
        {
            if (!theme.IsVip)
            {
                if (theme.IsBonused(no))
                {
                    return "Activity_NoVip2";
                }
                return role.CheckBonus(theme.GetConfig(no).GetBasicBonusInfo());
            }

            if (theme.IsVipBonused(no))
            {
                return "Activity_Bonused";
            }

            ThemeConfig config = theme.GetConfig(no);
            List<BonusInfo> bonusInfos = theme.IsBonused(no) ? config.GetVipBonusInfos() : config.GetBonusInfos();
            return role.CheckBonus(bonusInfos);
        }

        /// <summary>
        /// Level VIP rewards are per group. Config No 0 is tested against the basic IsBonused flag
        /// for step no. Each other group is tested only if the player has that group's VIP, using
        /// GetLevelVipNo to map the group and step to a flag index.
        /// </summary>
        private static string CheckBonus(Role role, ThemeLevelVip levelVip, int no)
        {
            Dictionary<int, ThemeConfig> configs = levelVip.GetConfigs();
            ThemeVipPassGroupConfigCategory category = levelVip.GetConfig().GetCategory2<ThemeVipPassGroupConfigCategory>();
            // The first unclaimed entry met in dictionary enumeration order is the one whose
            // rewards are checked. "Activity_Bonused" is returned only when no entry qualifies.
            foreach (var item in configs)
            {
                if (item.Value.No == 0 && !levelVip.IsBonused(no))
                {
                    return role.CheckBonus(category.GetConfig(no, 0).GetBonusInfos());
                }
                else if (levelVip.IsGroupVip(item.Value.No) && !levelVip.IsVipBonused(levelVip.GetLevelVipNo(item.Value.No, no)))
                {
                    ThemeConfig c = category.GetConfig(no, item.Value.No);
                    return role.CheckBonus(c.GetBonusInfos());
                }
            }
            return "Activity_Bonused";
        }

        /// <summary>
        /// Checks one task reward, with finished tested before claimed. Unlike the step checks, it
        /// does not require any theme interface.
        /// </summary>
        public static string CheckBonusTask(this ThemeComponent self, Role role, int themeId, int taskId)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }
            else if (!theme.IsTaskFinish(taskId))
            {
                return "Activity_NotFinish";
            }
            else if (theme.IsTaskBonused(taskId))
            {
                return "Activity_Bonused";
            }

            return role.CheckBonus(theme.GetTaskConfig(taskId).GetBonusInfos());
        }

        /// <summary>
        /// Collects the rewards of every non-free, finished and unclaimed task in a group and
        /// checks capacity for them all together. "Activity_NotFinish" also covers a group whose
        /// tasks are all claimed, free, missing or empty.
        /// </summary>
        public static string CheckBonusGroupTasks(this ThemeComponent self, Role role, int themeId, int group)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }

            BonusInfos bonusInfos = BonusInfos.Create();
            List<ThemeTaskConfig> tasks = theme.GetTaskCategory().GetTasks(group);
            if (tasks != null)
            {
                foreach (ThemeTaskConfig cfg in tasks)
                {
                    if (!cfg.IsFree && !theme.IsTaskBonused(cfg.Id) && theme.IsTaskFinish(cfg.Id))
                    {
                        bonusInfos.Add(cfg.GetBonusInfos());
                    }
                }
            }

            if (bonusInfos.IsEmpty)
            {
                return "Activity_NotFinish";
            }

            return role.CheckBonus(bonusInfos.Export());
        }

        public static string CheckBonusTasks(this ThemeComponent self, Role role, int themeId)
        {
            Theme theme = role.GetTheme(themeId);
            if (theme == null || !theme.IsOpening())
            {
                return "Activity_Expired";
            }

            BonusInfos bonusInfos = BonusInfos.Create();
            // Same aggregation as the group version but across all theme tasks, with the
            // dictionary key used as the task id.
            Dictionary<int, ThemeTaskConfig> tasks = theme.GetTasks();
            if (tasks != null)
            {
                foreach (KeyValuePair<int, ThemeTaskConfig> kvp in tasks)
                {
                    ThemeTaskConfig cfg = kvp.Value;
                    if (!cfg.IsFree && !theme.IsTaskBonused(kvp.Key) && theme.IsTaskFinish(kvp.Key))
                    {
                        bonusInfos.Add(cfg.GetBonusInfos());
                    }
                }
            }

            if (bonusInfos.IsEmpty)
            {
                return "Activity_NotFinish";
            }

            return role.CheckBonus(bonusInfos.Export());
        }

        /// <summary>
        /// Checks that the role holds count units of the theme's item.
        /// </summary>
        public static string CheckRushUse(this ThemeComponent self, Role role, Theme theme, int count)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            ThemesConfig themeConfig = theme.GetConfig();
            return role.CheckCostX(themeConfig.GetItem(), count);
        }

        /// <summary>
        /// Checks buying score up to a target step with diamonds. It is only allowed in the final
        /// three days of the theme: EndTime - Now must be at most SecondsOfDay * 3.
        /// </summary>
        public static string CheckBuyScore(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (theme.EndTime - DateMgr.Game.Now > Constant.Define.SecondsOfDay * 3)
            {
                return "Data_Error";
            }

            int index = 0;
            int progValue = theme.ProgValue;
            // Finds the key of the first config whose Cond exceeds the current progress. If every
            // Cond is reached, index stays 0.
            foreach (KeyValuePair<int, ThemeConfig> cfg in theme.GetConfigs())
            {
                if (progValue < cfg.Value.Cond)
                {
                    index = cfg.Key;
                    break;
                }
            }

            // The target step is num steps on from that index, and the price is one diamond per
            // missing point. Example: progress 250, Conds 100/200/300/400 on keys 1–4 give index
            // 3. With num 2 the target is 4, so the price is 400 - 250 = 150.
            var targetCfg = theme.GetConfig(index + num - 1);
            // A missing target, or one already reached, rejects the purchase without a key.
            if (targetCfg is null || progValue >= targetCfg.Cond)
            {
                return string.Empty;
            }

            int price = targetCfg.Cond - progValue;
            if (!role.CheckDiamond(price))
            {
                return "NotEnough_Diamond";
            }

            return null;
        }

        /// <summary>
        /// Same flow as CheckBuyScore, but for level VIP themes using group 0 of the pass group
        /// configs.
        /// </summary>
        public static string CheckBuyLevelScore(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (theme.EndTime - DateMgr.Game.Now > Constant.Define.SecondsOfDay * 3)
            {
                return "Data_Error";
            }

            int index = 0;
            int progValue = theme.ProgValue;

            Dictionary<int, ThemeConfig> configs = theme.GetConfigs();
            ThemeVipPassGroupConfigCategory category = theme.GetConfig().GetCategory2<ThemeVipPassGroupConfigCategory>();
            // The start index is the No of the first group-0 config that is not yet finished.
            foreach (KeyValuePair<int, ThemeConfig> cfg in category.GetConfigs(0))
            {
                if (!theme.IsFinish(cfg.Value.No))
                {
                    index = cfg.Value.No;
                    break;
                }
            }

            var targetCfg = category.GetConfig(index + num - 1, 0);
            if (targetCfg is null || progValue >= targetCfg.Cond)
            {
                return string.Empty;
            }

            // Price is half the missing score with integer division, for example 151 missing
            // points costs 75 diamonds.
            int price = (targetCfg.Cond - progValue) / 2;
            if (!role.CheckDiamond(price))
            {
                return "NotEnough_Diamond";
            }

            return null;
        }

        /// <summary>
        /// Checks buying num puzzle items for diamonds, one diamond per item, again only in the
        /// last three days.
        /// </summary>
        public static string CheckBuyPuzzle(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (theme.EndTime - DateMgr.Game.Now > Constant.Define.SecondsOfDay * 3)
            {
                return "Data_Error";
            }

            // If 25 or more have been claimed, nothing can be bought.
            int perCnt = 25;
            int cnt = theme.TotalBonused(perCnt);
            if (cnt >= perCnt)
            {
                return string.Empty;
            }

            ThemesConfig cfg = theme.GetConfig();
            // The purchasable amount is (25 - claimed) * 100 minus the items already held.
            // Example: claimed 20 and 120 held gives rest 380, so num 400 is rejected and num 380
            // costs 380 diamonds.
            int rest = (perCnt - cnt) * 100 - role.GetItemNum(cfg.GetItem());
            if (rest <= 0 || num > rest)
            {
                return string.Empty;
            }

            if (!role.CheckDiamond(num))
            {
                return "NotEnough_Diamond";
            }

            return null;
        }

        /// <summary>
        /// Checks a hero draw of exactly 1 or 10. Any other count returns string.Empty, and a full
        /// hero bag refuses both.
        /// </summary>
        public static string CheckHeroDraw(this ThemeComponent self, Role role, ThemeHeroDraw theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            switch (times)
            {
                case 1:
                case 10:
                    if (role.UnitContainer.GetHerosCount() >= role.GetHeroBagLimit())
                    {
                        return "Unit_HeroBagFull";
                    }
                    else if (times == 1 && !theme.FreeDraw)
                    {
                        return null;
                    }
                    else
                    {
                        ThemesConfig cfg = theme.GetConfig();
                        // If the draw items fall short, diamonds can cover the draw, but only
                        // while times does not exceed the draws left. Otherwise the item error is
                        // returned. Example: 10 draws with 12 left need 10 * 270 = 2700 diamonds.
                        string result = role.CheckCostX(cfg.GetItem(), times);
                        if (result != null)
                        {
                            if (times > theme.GetLeftDrawTimes())
                            {
                                return result;
                            }

                            int diamond = times * 270;
                            if (!role.CheckDiamond(diamond))
                            {
                                return "NotEnough_Diamond";
                            }
                        }

                        return null;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks entering chapter no of a hero play theme. The team must have at least one guard.
        /// </summary>
        public static string CheckHeroBattle(this ThemeComponent self, Role role, ThemeHeroPlay theme, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            ThemesConfig themeConfig = theme.GetConfig();
            ThemeChapterConfigCategory cfgCategory = themeConfig.GetCategory2<ThemeChapterConfigCategory>();
            ThemeChapterConfig config = cfgCategory.GetConfig(no);
            if (config == null)
            {
                return string.Empty;
            }

            TeamEns team = role.GetTeam(TeamType.HeroPlay);
            if (team == null || team.GetGuardCount() <= 0)
            {
                return "Team_Cant_Empty";
            }

            int progValue = theme.ProgValue;
            // Cleared chapters (no at or below ProgValue) may be replayed only if marked Repeat.
            if (progValue >= no)
            {
                if (!config.Repeat)
                {
                    return "Activity_NoRepeatChapter";
                }
            }
            else
            {
                // A new chapter must be exactly the next config after the current progress, and
                // its chapter unlock delay is counted from the theme start time.
                if (cfgCategory.GetNextConfig(progValue) != config)
                {
                    return string.Empty;
                }

                int delay = cfgCategory.GetUnlockDelay(config.Chapter);
                if (delay > 0 && DateMgr.Game.Now < theme.StartTime + delay)
                {
                    return string.Empty;
                }
            }

            // A positive cost item charges one unit per battle, and no cost item means the battle
            // is free.
            int costItem = themeConfig.GetCostItem();
            if (costItem > 0)
            {
                return role.CheckCostX(costItem, 1);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Checks sweeping an already cleared, repeatable chapter times times. The cost is times
        /// units of the cost item.
        /// </summary>
        public static string CheckQuickHeroBattle(this ThemeComponent self, Role role, ThemeHeroPlay theme, int no, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (times <= 0 || no > theme.ProgValue)
            {
                return string.Empty;
            }

            ThemesConfig themeConfig = theme.GetConfig();
            ThemeChapterConfigCategory cfgCategory = themeConfig.GetCategory2<ThemeChapterConfigCategory>();
            ThemeChapterConfig config = cfgCategory.GetConfig(no);
            if (config == null)
            {
                return string.Empty;
            }
            else if (!config.Repeat)
            {
                return "Activity_NoRepeatChapter";
            }

            int costItem = themeConfig.GetCostItem();
            if (costItem > 0)
            {
                return role.CheckCostX(costItem, times);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A positive ProgValue means the action was already done once, so it is refused.
        /// </summary>
        public static string CheckRankThumb(this ThemeComponent self, Role role, Theme theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (theme.ProgValue > 0)
            {
                return "Rank_Worshiped_Players";
            }

            return null;
        }

        /// <summary>
        /// The wish must be a configured hero for this theme id.
        /// </summary>
        public static string CheckSetWishDraw(this ThemeComponent self, Role role, Theme theme, int wish)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (!WishDrawHeroConfigCategory.Instance.Exists(theme.ID, wish))
            {
                return "Data_Error";
            }

            return null;
        }

        /// <summary>
        /// Wish draw follows the hero draw rules. The chosen wish is stored in ProgValue, and both
        /// the wish hero and its pool 0 must exist before any cost check.
        /// </summary>
        public static string CheckWishDraw(this ThemeComponent self, Role role, ThemeWishDraw theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            switch (times)
            {
                case 1:
                case 10:
                    if (!WishDrawHeroConfigCategory.Instance.Exists(theme.ID, theme.ProgValue))
                    {
                        return "Data_Error";
                    }
                    else if (null == WishDrawPropConfigCategory.Instance.GetPool(theme.ID, theme.ProgValue, 0))
                    {
                        return "Data_Error";
                    }
                    else if (role.UnitContainer.GetHerosCount() >= role.GetHeroBagLimit())
                    {
                        return "Unit_HeroBagFull";
                    }
                    else if (times == 1 && !theme.FreeDraw)
                    {
                        return null;
                    }
                    else
                    {
                        ThemesConfig cfg = theme.GetConfig();
                        string result = role.CheckCostX(cfg.GetItem(), times);
                        if (result != null)
                        {
                            if (times > theme.GetLeftDrawTimes())
                            {
                                return result;
                            }

                            int diamond = times * 270;
                            if (!role.CheckDiamond(diamond))
                            {
                                return "NotEnough_Diamond";
                            }
                        }

                        return null;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks claiming the draw-count reward for times draws. The theme must be the
        /// WishDrawTimes theme, and claimed is tested before finished.
        /// </summary>
        public static string CheckGetWishDrawTimesReward(this ThemeComponent self, Role role, Theme theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (!WishDrawTimesConfigCategory.Instance.Exists(theme.ID, times))
            {
                return "Data_Error";
            }
            else if (theme.GetConfig().ThemeId != (int)ThemeID.WishDrawTimes)
            {
                return "Data_Error";
            }
            else if (theme.IsBonused(times))
            {
                return "Activity_Bonused";
            }
            else if (!theme.IsFinish(times))
            {
                return "Activity_NotFinish";
            }

            return null;
        }
        /// <summary>
        /// Checks a display battle for cond. Unlike CheckHeroBattle it does not enforce chapter
        /// order or any cost. It only blocks non-repeatable finished chapters and chapters still
        /// under their unlock delay.
        /// </summary>
        public static string CheckDisplayBattle(this ThemeComponent self, Role role, ThemeDisplay theme, int cond)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            ThemesConfig themeConfig = theme.GetConfig();
            ThemeChapterConfigCategory cfgCategory = themeConfig.GetCategory2<ThemeChapterConfigCategory>();
            ThemeChapterConfig config = cfgCategory.GetConfig(cond);
            if (config == null)
            {
                return string.Empty;
            }

            if (ThemeDisplay.FinishFlag.Check(theme, cond) && !config.Repeat)
            {
                return "Activity_NoRepeatChapter";
            }

            int delay = cfgCategory.GetUnlockDelay(config.Chapter);
            if (delay > 0 && DateMgr.Game.Now < theme.StartTime + delay)
            {
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Only steps that have a reward (HasBonus) may be claimed.
        /// </summary>
        public static string CheckGetDisplayReward(this ThemeComponent self, Role role, Theme theme, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (!theme.HasBonus(no))
            {
                return "Data_Error";
            }

            return null;
        }

        /// <summary>
        /// The index must lie within [0, MaxLoops) of the theme category, and the choice can only
        /// be set before the player has joined.
        /// </summary>
        public static string CheckSetFavorPass(this ThemeComponent self, Theme theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (index < 0 || index >= theme.GetCategory().MaxLoops)
            {
                return "Data_Error";
            }
            else if (!theme.DidNotJoin())
            {
                return "Theme_Favor_Pass_Bonused";
            }

            return null;
        }

        /// <summary>
        /// Same rules as CheckSetFavorPass, applied to the hero grade choice.
        /// </summary>
        public static string CheckSetFavorHeroGrade(this ThemeComponent self, Theme theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (index < 0 || index >= theme.GetCategory().MaxLoops)
            {
                return "Data_Error";
            }
            else if (!theme.DidNotJoin())
            {
                return "Theme_Favor_Pass_Bonused";
            }

            return null;
        }

        /// <summary>
        /// Sending to the legion channel requires membership, shown by a non-empty legion guid. The
        /// packet id is itself the item consumed, one unit per send.
        /// </summary>
        public static string CheckRedPacketSend(this ThemeComponent self, Role role, Theme theme, int packetId, int rangeId)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }
            else if (rangeId == (int)ChatChannel.Legion && string.IsNullOrEmpty(role.Legion.Guid))
            {
                return "Legion_NotJoin";
            }

            if (!role.CheckCost(packetId, 1))
            {
                return "NotEnough_Item";
            }

            return null;
        }


        /// <summary>
        /// Packet rewards are capped at 10 per day through the role's daily counter.
        /// </summary>
        public static string CheckRedPacketReward(this ThemeComponent self, Role role, Theme theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            if (role.Daily.RedPacketDailyTimes >= 10)
            {
                return "Data_Error";
            }

            return null;
        }

        /// <summary>
        /// Applies a quick betting request for a RallyRush theme. The handler and its timer must
        /// exist before the vote list is validated.
        /// </summary>
        public static async ETTask<DData> BettingFastAsync(this ThemeComponent self, Role role, DData args)
        {
            int themeId = args.QueryInt("id");
            RallyRush theme = role.GetTheme<RallyRush>(themeId);
            Theme_RallyRush handler = self.GetHandler<Theme_RallyRush>(themeId);
            if (handler == null || handler.Timer == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            int[] votes = args.QueryIntArray("list");
            string error = self.CheckRallyRushEasy(role, theme, handler.Timer, votes);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            // The votes are packed into fragments of width 4, and the non-zero fragments count as
            // bets.
            FragmentArray32 fragArray = new FragmentArray32(votes, 4);
            int betTimes = fragArray.GetNonZeroCount();
            int dayTimes = theme.DailyTimes;
            // When the bet count changes, the coin pool is rebalanced. The first 6 bets are drawn
            // from BetCoin and the rest from SeniorBetCoin. In both branches BetCoin +
            // SeniorBetCoin + betTimes equals allBet. Example: dayTimes 3 and total bet coin 5
            // give allBet 8. With betTimes 4, BetCoin is 2 and SeniorBetCoin is 2. With betTimes
            // 7, BetCoin is 0 and SeniorBetCoin is 1.
            if (betTimes != dayTimes)
            {
                int allBet = dayTimes + theme.GetTotalBetCoin();
                if (betTimes >= 6)
                {
                    theme.BetCoin = 0;
                    theme.SeniorBetCoin = allBet - betTimes;
                }
                else
                {
                    theme.BetCoin = 6 - betTimes;
                    theme.SeniorBetCoin = allBet - 6;
                }
                theme.DailyTimes = betTimes;
            }

            // The packed votes are written into the theme's betting flags before the module
            // records them.
            RallyRush.Bettings.Copy(theme, ref fragArray);

            var module = self.GetModule<RallyRushModule>("RallyRush");
            module.SetBetting(role, theme, votes);

            return ResponseUtil.Success;
        }

        /// <summary>
        /// Checks starting a theme boss fight. Remaining tries are the maximum minus those used,
        /// and a sweep is only allowed once BossStep is above zero.
        /// </summary>
        public static string CheckThemeBossStart(this ThemeComponent self, ThemeBoss theme, bool isSweep)
        {
            if (theme == null || theme.IsExpired())
            {
                return "Activity_Over";
            }

            int max = theme.GetMaxTimes();
            int use = theme.BattleUse;
            int left = max - use;
            if (left <= 0)
            {
                return "Daily_Boss_Challenged";
            }
            else if (isSweep && theme.BossStep <= 0)
            {
                return "Daily_Boss_CantSweep";
            }

            return null;
        }

        /// <summary>
        /// Grants a group bonus when every step from Item2 to Item3, stepping by Item4, is claimed.
        /// The step in state.no counts as claimed. Item1 is the bonus passed to the handler, and a
        /// value of 0 or less skips the check. Example: (7, 1, 5, 2) with state.no 3 requires steps
        /// 1 and 5 to be claimed already.
        /// </summary>
        private static void DoGroupBonus(Role role, Theme theme, IThemeHandler handler, ValueTuple<int, int, int, int> value, ref BonusState state)
        {
            if (value.Item1 <= 0)
            {
                return;
            }

            bool all = true;
            int j = value.Item2;
            while (j <= value.Item3)
            {
                if (j != state.no && !theme.IsBonused(j))
                {
                    all = false;
                    break;
                }
                j += value.Item4;
            }

            if (all)
            {
                handler.DoBonus(role, value.Item1);
            }
        }

        /// <summary>
        /// Carries the step currently being claimed, so DoGroupBonus treats it as claimed before
        /// its flag is set.
        /// </summary>
        private struct BonusState
        {
            public int no;
        }
    }
}
