/*
 * Handles two claim paths of a sign-in theme: daily rewards, with an optional make-up claim for a
 * past day, and step rewards unlocked by reaching a condition value. Both commands look up the
 * role's theme by id, reject it when missing or expired, and validate the requested config entry
 * before paying anything. Claimed entries are flagged on the theme so a repeat request for the
 * same entry is refused. A successful claim also sweeps the whole category and pays every entry
 * that is eligible but still unflagged.
 */
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        public static async ETTask<DData> CMD_NEWSPRINGSIGN_DAILY(this ThemeComponent self, Role role, DData args)
        {
            int day = args.QueryInt("d", 0);
            int themeId = args.QueryInt("id", 0);
            bool isRetroactive = args.QueryBoolean("isr", false);

            ThemeNewSpringSign theme = role.GetTheme<ThemeNewSpringSign>(themeId);
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            // Config entries are numbered from 1 while the client's day index starts at 0, so day
            // 0 maps to entry No 1; the catch-up loop below uses the same offset as No - 1.
            ThemeConfig rewardConfig = theme.GetCategory().Get(day + 1);
            if (rewardConfig == null)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            if (theme.IsBonused(rewardConfig.No))
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_BONUSED);
            }

            // isToday is what CheckDailyReward reports for this day index; a make-up claim
            // requires it to be false and a normal claim requires it to be true.
            bool isToday = theme.CheckDailyReward(day);

            if (isRetroactive)
            {
                // 补签
                if (theme.Retroactive <= 0)
                {
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }

                if (isToday)
                {
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }

                int now = DateMgr.Game.GetDayStartTime();
                int startDay = DateMgr.Game.GetDayStartTime(theme.StartTime);
                // prev is the count of whole days between the theme's start day and today, both
                // floored to day start; e.g. a theme that started three days ago gives prev 3, so
                // only days 0 to 2 can be made up.
                int prev = (now - startDay) / DateConstant.DAY_SECOND;
                if (day >= prev) // 只能往前补
                {
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }

                // The make-up counter is spent only after every rejection above, so a refused
                // request changes no state.
                theme.Retroactive -= 1;

                theme.SetBonused(rewardConfig.No, true);
                role.GiveBonus(rewardConfig.GetBonusInfos(), "新春签到");
            }
            else
            {
                // 今日领取
                if (!isToday)
                {
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }


                // 补领满足条件的奖励
                foreach (ThemeConfig rewardItem in theme.GetCategory().Values)
                {
                    if (theme.IsBonused(rewardItem.No))
                    {
                        continue;
                    }

                    if (!theme.CheckDailyReward(rewardItem.No - 1))
                    {
                        continue;
                    }

                    theme.SetBonused(rewardItem.No, true);
                    role.GiveBonus(rewardItem.GetBonusInfos(), "新春签到");
                }
            }

            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_NEWSPRINGSIGN_STEP(this ThemeComponent self, Role role, DData args)
        {
            int day = args.QueryInt("d", 0);
            int themeId = args.QueryInt("id", 0);

            ThemeNewSpringSign theme = role.GetTheme<ThemeNewSpringSign>(themeId);
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            // StepValue keeps a claimed flag per condition value, so an already claimed step is
            // refused before eligibility is checked.
            if (ThemeNewSpringSign.StepValue.Check(theme, day))
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_BONUSED);
            }

            // 验证是否可以领取
            if (!theme.CheckStepReward(day))
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            // 正确性验证
            ThemesConfig config = ThemesConfigCategory.Instance.Get(theme.ID);
            if (config == null)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            // The step entry is looked up by day / 5, e.g. day 10 maps to entry 2; the result is
            // used only to reject requests with no matching entry.
            var rewardConfig = config.GetCategory2<ThemeConfigCategory>().Get(day / 5);
            if (rewardConfig == null)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
           
            // 补领已经满足条件的礼品
            var themeConfigs = config.GetCategory2<ThemeConfigCategory>().Values;
            // Payout is keyed by each entry's Cond, not by the requested day: every entry whose
            // Cond passes CheckStepReward and has no StepValue flag is flagged and then paid.
            if (themeConfigs != null && themeConfigs.Count > 0)
            {
               foreach (var stepConfig  in themeConfigs)
               {
                   if (!ThemeNewSpringSign.StepValue.Check(theme, stepConfig.Cond) && theme.CheckStepReward(stepConfig.Cond))
                   {
                       ThemeNewSpringSign.StepValue.Set(theme, stepConfig.Cond, true);
                       role.GiveBonus(stepConfig.GetBonusInfos(), "新春签到");
                   }
               }
            }

            return ResponseUtil.Success;
        }
    }
}
