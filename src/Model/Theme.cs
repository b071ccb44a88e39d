/*
 * Models one role's entry in a themed event, storing per-period progress, join and buy counts, VIP
 * and pass bits, and per-tier and per-task state in its data. Tier, bonus and task state goes
 * through shared static ThemeFlag objects that take the theme as an argument. Config lookups chain
 * from the theme's id to its config, category and tier configs, and each step yields null when the
 * previous one is missing. Virtual members let subclasses change completion rules, error strings
 * and upgrade rewards.
 */
using System.Collections.Generic;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 角色参加的主题活动：键为主题 id（ThemesConfig），一期活动从 StartTime 到 EndTime；
    /// 子类由 ThemesConfig.GetEntityType() 命名，经 ThemeComponent.Construct 构造
    /// </summary>
    public class Theme : DEntity
    {
        /// <summary>
        /// 分档奖励已领标记（按档位 No）
        /// </summary>
        public static readonly ThemeFlag BonusFlag = new ThemeFlag("Bonus");

        /// <summary>
        /// VIP 分档奖励已领标记
        /// </summary>
        public static readonly ThemeFlag VipBonusFlag = new ThemeFlag("VipBonus");

        /// <summary>
        /// Per-tier counters such as purchase counts, exposed through ProgFragValue.
        /// </summary>
        private static readonly ThemeFlag s_ProgFrag = new ThemeFlag("Frag");

        private static readonly ThemeFlag s_TaskProg = new ThemeFlag("Task");

        private static readonly ThemeFlag s_TaskBonus = new ThemeFlag("TaskBonus");

        /// <summary>
        /// A null container leaves Domain null; Index and Domain are assigned before the stored
        /// data is imported.
        /// </summary>
        public Theme(ThemeContainer container, string index, DData entityDB)
        {
            this.Index = index;
            this.Domain = container?.Domain;
            this.Import(entityDB);
        }

        /// <summary>
        /// ID parses Index, so an Index that is not an integer throws on every config lookup.
        /// </summary>
        public int ID => int.Parse(this.Index);

        /// <summary>
        /// 本期活动开始时间（同一活动新开一期即重置）
        /// </summary>
        public int StartTime { get => this.GetInt("StartTime"); set => this.Set("StartTime", value); }

        public int EndTime { get => this.GetInt("EndTime"); set => this.Set("EndTime", value); }

        /// <summary>
        /// Main progress value, compared against each tier's Cond by IsFinish and checked by
        /// DidNotJoin.
        /// </summary>
        public int ProgValue { get => this.GetInt("ProgValue"); set => this.Set("ProgValue", value); }

        public int ProgValue2 { get => this.GetInt("ProgValue2"); set => this.Set("ProgValue2", value); }

        public int ProgValue3 { get => this.GetInt("ProgValue3"); set => this.Set("ProgValue3", value); }

        public long LongProgValue2 { get => this.GetLong("LongProgValue2"); set => this.Set("LongProgValue2", value); }

        public int JoinTimes { get => this.GetInt("JoinTimes"); set => this.Set("JoinTimes", value); }

        /// <summary>
        /// BuyTimes is added to the config's Times in GetMaxTimes, e.g. Times 2 and BuyTimes 1 give
        /// 3.
        /// </summary>
        public int BuyTimes { get => this.GetInt("BuyTimes"); set => this.Set("BuyTimes", value); }

        public bool IsVip { get => this.m_Data.QueryBoolean("IsVip"); set => this.Set("IsVip", value); }

        /// <summary>
        /// 已付款、奖励在邮件中等待领取的 VIP
        /// </summary>
        public bool IsBuyVip { get => this.m_Data.QueryBoolean("IsBuyVip"); set => this.Set("IsBuyVip", value); }

        public bool NewFlag { get => this.m_Data.QueryBoolean("NewFlag"); set => this.Set("NewFlag", value); }

        /// <summary>
        /// 已开通的通行证组（按位）
        /// </summary>
        public int GroupVip { get => this.GetInt("GroupVip"); set => this.Set("GroupVip", value); }

        /// <summary>
        /// 已付款、在邮件中等待领取的通行证组（按位）
        /// </summary>
        public int BuyGroupVip { get => this.GetInt("BuyGroupVip"); set => this.Set("BuyGroupVip", value); }

        public void SetGroupVip(int no)
        {
            // Reads the mask, sets one bit and writes the mask back through the property, so the
            // change goes through Set.
            int bits = this.GroupVip;
            BitsHelper.SetBit(ref bits, no, true);
            this.GroupVip = bits;
        }

        public void SetBuyGroupVip(int no)
        {
            int bits = this.BuyGroupVip;
            BitsHelper.SetBit(ref bits, no, true);
            this.BuyGroupVip = bits;
        }

        /// <summary>
        /// 各档位的进度（购买次数等）
        /// </summary>
        public ThemeFlag ProgFragValue => s_ProgFrag;

        /// <summary>
        /// Each lookup below chains from here and yields null, or 0 for GetMaxNo, when any link is
        /// missing.
        /// </summary>
        public ThemesConfig GetConfig() => ThemesConfigCategory.Instance.Get(this.ID);

        public ThemeConfigCategory GetCategory() => this.GetConfig()?.GetCategory();

        public ThemeConfig GetConfig(int no) => this.GetCategory()?.GetConfig(no);

        /// <summary>
        /// Tier lookups pass 0, the same argument GetFirstConfig and GetMaxNo use.
        /// </summary>
        public Dictionary<int, ThemeConfig> GetConfigs() => this.GetCategory()?.GetConfigs(0);

        public ThemeConfig GetFirstConfig() => this.GetCategory()?.GetFirst(0);

        public int GetMaxNo() => this.GetCategory()?.GetMaxNo(0) ?? 0;

        /// <summary>
        /// A theme without a config counts as expired, as does any time at or after EndTime.
        /// </summary>
        public bool IsExpired() => this.GetConfig() == null || DateMgr.Game.Now >= this.EndTime;

        /// <summary>
        /// Open from StartTime up to but not including EndTime, and only while the config exists.
        /// </summary>
        public bool IsOpening() => !this.IsExpired() && DateMgr.Game.Now >= this.StartTime;

        public bool CanUpgrade() => this.GetConfig()?.CanUpgrade() ?? false;

        public bool IsSellOnce() => this.GetConfig()?.SellOnce ?? false;

        /// <summary>
        /// Default error string for a repeated one-time purchase; subclasses may return another.
        /// </summary>
        public virtual string GetRepeatChargeError() => "Activity_Purchased";

        public void AddProgress(int no, int value) => this.ProgFragValue.Add(this, no, value);

        /// <summary>
        /// Reuses Add with a negated value; e.g. SubProgress(2, 3) adds -3 to tier 2.
        /// </summary>
        public void SubProgress(int no, int value) => this.ProgFragValue.Add(this, no, -value);

        public bool IsBonused(int no) => BonusFlag.Check(this, no);

        public void SetBonused(int no, bool value = true) => BonusFlag.Set(this, no, value);

        public int FirstUnBonus(int max) => BonusFlag.FirstFalse(this, max);

        /// <summary>
        /// 1..max 档中已领的个数（不给 max 时为全部档位）
        /// </summary>
        public int TotalBonused(int max = 0) => BonusFlag.TotalTrue(this, max > 0 ? max : this.GetMaxNo());

        public bool IsAllBonused()
        {
            int maxNo = this.GetMaxNo();
            // Every tier counts as claimed when the first unclaimed tier found lies beyond maxNo;
            // with no category, maxNo is 0.
            return BonusFlag.FirstFalse(this, maxNo) > maxNo;
        }

        /// <summary>
        /// 档位完成：活动进度达到档位条件
        /// </summary>
        public virtual bool IsFinish(int no)
        {
            // A missing tier config makes the tier unfinished; otherwise ProgValue must reach
            // Cond, e.g. ProgValue 50 with Cond 50 finishes.
            ThemeConfig config = this.GetConfig(no);
            return config != null && this.ProgValue >= config.Cond;
        }

        public virtual string GetUnfinishError(int no) => "Activity_NotFinish";

        public bool HasBonus(int no) => this.IsFinish(no) && !this.IsBonused(no);

        /// <summary>
        /// True only with zero progress and no claimed tier across all tiers.
        /// </summary>
        public bool DidNotJoin() => this.ProgValue == 0 && this.TotalBonused() == 0;

        public bool IsFreeBonused(int no) => this.IsBonused(no);

        /// <summary>
        /// 档位限购次数，-1 为不限
        /// </summary>
        public int GetShopLimit(int no)
        {
            // A limit of zero or below, or a missing tier config, means unlimited and returns -1.
            int limit = this.GetConfig(no)?.Limit ?? 0;
            return limit > 0 ? limit : -1;
        }

        /// <summary>
        /// Reads the per-tier counter that AddProgress and SubProgress change.
        /// </summary>
        public int GetQuantity(int no) => this.ProgFragValue.Get(this, no);

        public virtual string CheckShopLimitExt(int no) => null;

        public bool IsSellout(int no)
        {
            // Sell-once themes ignore quantities and count a tier as sold out once it is claimed.
            if (this.IsSellOnce())
            {
                return this.IsBonused(no);
            }
            int limit = this.GetShopLimit(no);
            // Otherwise, a tier is sold out when the bought quantity reaches the limit, e.g. limit
            // 3 and quantity 3.
            return limit != -1 && this.GetQuantity(no) >= limit;
        }

        /// <summary>
        /// True when either claimed or sold out; for sell-once themes this equals IsBonused.
        /// </summary>
        public bool IsSelloutWithBonus(int no) => this.IsBonused(no) || this.IsSellout(no);

        /// <summary>
        /// 升级 VIP 时发的奖励：第 0 档
        /// </summary>
        public virtual List<BonusInfo> GetUpgradeBonus() => this.GetConfig(0)?.GetBonusInfos();

        /// <summary>
        /// Task lookups chain the same way, through the config's task category.
        /// </summary>
        public ThemeTaskConfigCategory GetTaskCategory() => this.GetConfig()?.GetTaskCategory();

        public Dictionary<int, ThemeTaskConfig> GetTasks() => this.GetTaskCategory()?.GetTasks();

        public ThemeTaskConfig GetTaskConfig(int taskId) => this.GetTaskCategory()?.Get(taskId);

        public int GetTaskProg(int taskId) => s_TaskProg.Get(this, taskId);

        public void AddTaskProg(int taskId, int value) => s_TaskProg.Add(this, taskId, value);

        public bool IsTaskFinish(int taskId)
        {
            ThemeTaskConfig config = this.GetTaskConfig(taskId);
            // Same rule as IsFinish, but against per-task progress; unknown task ids are never
            // finished.
            return config != null && this.GetTaskProg(taskId) >= config.Cond;
        }

        public bool IsTaskBonused(int taskId) => s_TaskBonus.Check(this, taskId);

        public void SetTaskBonused(int taskId, bool value = true) => s_TaskBonus.Set(this, taskId, value);

        /// <summary>
        /// 每期可参加的次数：配置的次数加购买的次数
        /// </summary>
        public int GetMaxTimes() => (this.GetConfig()?.Times ?? 0) + this.BuyTimes;

        /// <summary>
        /// 最后可参加的时间：结束前留出配置的结算时间
        /// </summary>
        public int GetJoinLimitTime() => this.EndTime - (this.GetConfig()?.SettleTime ?? 0);

        /// <summary>
        /// 主题英雄圣物额外等级（ThemeTower 类活动的配置）
        /// </summary>
        public int GetThemeHeroHolyItemLv() => this.IsOpening() ? this.GetConfig().HolyItemLv : 0;
    }
}
