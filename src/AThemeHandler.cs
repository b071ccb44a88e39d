/*
 * Base for theme-activity handlers. Initialize stores the config, subscribes OnTaskProg to
 * ThemeComponent task events, refreshes the component's state at once, and schedules more
 * refreshes at the period's start and end. Sync gives a role fresh Theme data whenever the period
 * is open and the role's stored theme has a different StartTime. The Do* methods act on the role's
 * Theme for this ID and dereference it without a null check, so callers must only use them for a
 * role holding this theme. Each Do* method returns null, and every reward goes through Give,
 * tagged with the config name.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题活动调度器的基类：按配置的本期时间开放，角色登录时同步（新一期重建角色的活动数据），
    /// 开放与结束时刷新主题组件的开放列表，并接收活动任务进度
    /// </summary>
    public abstract class AThemeHandler : IThemeHandler
    {
        /// <summary>
        /// Set only by Initialize, and ID, StartTime and EndTime all read through it, so using them
        /// earlier throws a NullReferenceException.
        /// </summary>
        public ThemesConfig Config { get; private set; }

        public int ID => this.Config.Id;

        /// <summary>
        /// Times are game-clock seconds compared against DateMgr.Game.Now.
        /// </summary>
        public int StartTime => this.Config.StartTime;

        public int EndTime => this.Config.EndTime;

        public virtual void Initialize(ThemesConfig config, bool reload)
        {
            // Config is assigned first because the refresh timers read ID and both times through
            // it.
            this.Config = config;
            ThemeComponent component = SingleComponent<ThemeComponent>.Instance;
            component.Register(this.OnTaskProg);
            component.RefreshState(this);
            this.RefreshAt(this.StartTime).Coroutine();
            this.RefreshAt(this.EndTime).Coroutine();
        }

        /// <summary>
        /// Waits for the given game time, then refreshes only if this instance is still the
        /// registered handler for its ID. A timer left behind by a replaced handler therefore does
        /// nothing.
        /// </summary>
        private async ETVoid RefreshAt(int time)
        {
            // A time already reached needs no timer, for example an EndTime that passed before
            // startup.
            if (time <= DateMgr.Game.Now)
            {
                return;
            }
            // Converts remaining game seconds into a local millisecond deadline: with now 1000 and
            // time 1060 it waits until NowMs() + 60000. The 1000L keeps the product a long.
            await TimerComponent.Instance.WaitTillAsync(TimerComponent.NowMs() + (time - DateMgr.Game.Now) * 1000L);
            ThemeComponent component = SingleComponent<ThemeComponent>.Instance;
            if (component.GetHandler(this.ID) == this)
            {
                component.RefreshState(this);
            }
        }

        public bool IsOpening()
        {
            int now = DateMgr.Game.Now;
            // Half-open window: the theme is open from StartTime and closed at EndTime itself.
            return now >= this.StartTime && now < this.EndTime;
        }

        /// <summary>
        /// 开放中：角色没有本期数据时加入本期（旧一期的数据丢弃）
        /// </summary>
        public virtual void Sync(Role role)
        {
            // Outside the window nothing changes, not even an old period's data.
            if (!this.IsOpening())
            {
                return;
            }
            Theme theme = role.GetTheme(this.ID);
            // StartTime identifies the period, so an equal StartTime means the role already joined
            // this one.
            if (theme != null && theme.StartTime == this.StartTime)
            {
                return;
            }
            if (theme != null)
            {
                role.RemoveTheme(theme);
            }
            // Any earlier period's entry was removed above, so the new one can take the same key
            // (ID as a string).
            role.Themes.New(this.ID.ToString(), new DData("StartTime", this.StartTime, "EndTime", this.EndTime));
        }

        public virtual void Stop(Role role, Theme theme)
        {
            // The default stop only removes the theme, with no settlement.
            role.RemoveTheme(theme);
        }

        /// <summary>
        /// 任务进度：配置的进度类型累计到活动进度，同类型的任务累计到任务进度
        /// </summary>
        protected virtual void OnTaskProg(Role role, int type, int value, int arg)
        {
            // Runs for every task event of every role, because Initialize registers it. Roles
            // without this theme, or whose theme is not open, are skipped.
            Theme theme = role.GetTheme(this.ID);
            if (theme == null || !theme.IsOpening())
            {
                return;
            }
            // Activity progress counts only the configured type and ignores arg.
            if (this.Config.ProgType == type)
            {
                theme.ProgValue += value;
            }
            var tasks = theme.GetTasks();
            if (tasks == null)
            {
                return;
            }
            foreach (ThemeTaskConfig task in tasks.Values)
            {
                // A task counts the event when the type matches and arg reaches its threshold: Arg
                // 5 accepts 5 or 7 but not 4. Several tasks of one type can all advance on one
                // event.
                if (task.Type == type && arg >= task.Arg)
                {
                    theme.AddTaskProg(task.Id, value);
                }
            }
        }

        /// <summary>
        /// Gives the same list times times; DoBuy and DoShop pass the bought quantity.
        /// </summary>
        private void Give(Role role, List<BonusInfo> bonusInfos, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                role.GiveBonus(bonusInfos, this.Config.Name);
            }
        }

        /// <summary>
        /// 领第 no 档的进度奖励（已检查）：VIP 活动按是否 VIP 领基础或补领 VIP 部分，等级通行证领基础组与已购各组
        /// </summary>
        public virtual string DoBonus(Role role, int no)
        {
            Theme theme = role.GetTheme(this.ID);
            // Level pass: group No 0 is the basic track, guarded by the plain bonused flag. Any
            // other group pays only when the role is VIP for that group and the combined number
            // for that group and tier is unflagged.
            if (theme is ThemeLevelVip levelVip)
            {
                ThemeVipPassGroupConfigCategory category = this.Config.GetCategory2<ThemeVipPassGroupConfigCategory>();
                foreach (ThemeConfig group in levelVip.GetConfigs().Values)
                {
                    if (group.No == 0 && !levelVip.IsBonused(no))
                    {
                        levelVip.SetBonused(no);
                        this.Give(role, category.GetConfig(no, 0)?.GetBonusInfos());
                    }
                    else if (group.No != 0 && levelVip.IsGroupVip(group.No) && !levelVip.IsVipBonused(levelVip.GetLevelVipNo(group.No, no)))
                    {
                        // GetLevelVipNo(group, no) gives each group/tier pair its own VIP flag.
                        Theme.VipBonusFlag.Set(levelVip, levelVip.GetLevelVipNo(group.No, no), true);
                        this.Give(role, category.GetConfig(no, group.No)?.GetBonusInfos());
                    }
                }
                return null;
            }
            ThemeConfig config = theme.GetConfig(no);
            // A VIP who already took the basic part gets only the VIP part, otherwise the full
            // list. Both flags end up set either way.
            if (theme is ThemeVip vip && vip.IsVip)
            {
                this.Give(role, vip.IsBonused(no) ? config.GetVipBonusInfos() : config.GetBonusInfos());
                Theme.VipBonusFlag.Set(vip, no, true);
            }
            else
            {
                // A non-VIP ThemeVip gets only the basic part, so the branch above can pay the VIP
                // part after the role becomes VIP. Other themes get the final bonus list.
                this.Give(role, theme is ThemeVip ? config.GetBasicBonusInfo() : config.GetFinalBonusInfos());
            }
            theme.SetBonused(no);
            return null;
        }

        public virtual string DoBuy(Role role, int no, int num)
        {
            Theme theme = role.GetTheme(this.ID);
            ThemeConfig config = theme.GetConfig(no);
            // Charges Price × num diamonds first. Sell-once goods then just mark the tier, other
            // goods add num to its count, and the reward is given num times.
            role.UseDiamond(config.Price * num, this.Config.Name);
            if (theme.IsSellOnce())
            {
                theme.SetBonused(no);
            }
            else
            {
                theme.AddProgress(no, num);
            }
            this.Give(role, config.GetFinalBonusInfos(), num);
            return null;
        }

        public virtual string DoShop(Role role, int no, int num)
        {
            Theme theme = role.GetTheme(this.ID);
            ThemeConfig config = theme.GetConfig(no);
            // CostItems and CostNums are parallel arrays, and each cost scales with num: a cost of
            // 3 with num 4 uses 12.
            for (int i = 0; i < config.CostItems.Length; i++)
            {
                role.CostItem(config.CostItems[i], config.CostNums[i] * num, this.Config.Name);
            }
            theme.AddProgress(no, num);
            this.Give(role, config.GetFinalBonusInfos(), num);
            return null;
        }

        public virtual string DoFreeBonus(Role role, int no)
        {
            Theme theme = role.GetTheme(this.ID);
            theme.SetBonused(no);
            this.Give(role, theme.GetConfig(no).GetFinalBonusInfos());
            return null;
        }

        public virtual string DoBonusTask(Role role, int taskId)
        {
            Theme theme = role.GetTheme(this.ID);
            theme.SetTaskBonused(taskId);
            this.Give(role, theme.GetTaskConfig(taskId).GetBonusInfos());
            return null;
        }

        public virtual string DoBonusTasks(Role role) => this.DoBonusTasks(role, null);

        public virtual string DoBonusGroupTasks(Role role, int group) => this.DoBonusTasks(role, group);

        /// <summary>
        /// With group null, tasks of every group are claimed. Free tasks are skipped, and only
        /// finished, unclaimed tasks go through DoBonusTask, so a repeat call gives nothing more.
        /// </summary>
        private string DoBonusTasks(Role role, int? group)
        {
            Theme theme = role.GetTheme(this.ID);
            foreach (ThemeTaskConfig task in theme.GetTasks().Values)
            {
                if ((group == null || task.Group == group) && !task.IsFree && !theme.IsTaskBonused(task.Id) && theme.IsTaskFinish(task.Id))
                {
                    this.DoBonusTask(role, task.Id);
                }
            }
            return null;
        }

        /// <summary>
        /// 用钻石补足进度到往后第 num 档（已检查）：每差一点一钻，等级通行证半价
        /// </summary>
        public virtual string DoBuyScore(Role role, int num)
        {
            // The target is the num-th tier counted from the first unfinished one, and progress is
            // set straight to its Cond.
            Theme theme = role.GetTheme(this.ID);
            ThemeConfig target;
            int price;
            if (theme is ThemeLevelVip)
            {
                ThemeVipPassGroupConfigCategory category = this.Config.GetCategory2<ThemeVipPassGroupConfigCategory>();
                // First basic-track tier not finished, or 0 when all are. For example, first
                // unfinished No 4 with num 2 targets tier 5.
                int index = category.GetConfigs(0).Values.FirstOrDefault(c => !theme.IsFinish(c.No))?.No ?? 0;
                target = category.GetConfig(index + num - 1, 0);
                // The level pass pays half the gap, rounded down: Cond 30 with progress 21 costs 4
                // diamonds.
                price = (target.Cond - theme.ProgValue) / 2;
            }
            else
            {
                // Key of the first tier whose Cond exceeds progress. With keys 1, 2, 3, Cond
                // 10/20/30 and progress 15, index is 2; num 2 then targets key 3, costing 15.
                int index = theme.GetConfigs().FirstOrDefault(c => theme.ProgValue < c.Value.Cond).Key;
                target = theme.GetConfig(index + num - 1);
                price = target.Cond - theme.ProgValue;
            }
            role.UseDiamond(price, this.Config.Name);
            theme.ProgValue = target.Cond;
            return null;
        }
    }
}
