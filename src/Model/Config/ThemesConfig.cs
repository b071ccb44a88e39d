/*
 * One row per theme activity, naming its tables, items and timing. The getters turn empty strings
 * and arrays into null or empty results and open the named tables through the cached loaders. They
 * also split a theme's run into fixed-length steps, measured from the Theme instance's own start
 * time.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题活动：一行一个活动。ThemeId 为活动类型；EntityType/Handler 为角色数据类与调度器类（空为 ThemeCommon/Theme_Common）；
    /// 本期从 StartTime 到 EndTime（秒），StepTime 为每阶段时长（0 为不分阶段）；
    /// Category/Category2/Category3 为活动分表名（行为 ThemeConfig 或其子类），TaskConfig 为任务表名；
    /// ProgType 为累计到活动进度（ProgValue）的任务类型；ChargeItem 为升级 VIP 的充值商品
    /// </summary>
    public class ThemesConfig : IConfig
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int ThemeId { get; set; }

        public string EntityType { get; set; }

        public string Handler { get; set; }

        public int StartTime { get; set; }

        public int EndTime { get; set; }

        public int StepTime { get; set; }

        public string Category { get; set; }

        public string Category2 { get; set; }

        public string Category3 { get; set; }

        public string TaskConfig { get; set; }

        public int ProgType { get; set; }

        public int RefConfig { get; set; }

        public int GroupId { get; set; }

        public int Card { get; set; }

        public int RankType { get; set; }

        /// <summary>
        /// 排行奖励表名
        /// </summary>
        public string RankConfig { get; set; }

        public string ChargeItem { get; set; }

        /// <summary>
        /// 活动道具：第一个为抽奖/消耗道具，第二个为附赠道具
        /// </summary>
        public int[] Items { get; set; }

        public int CostItem { get; set; }

        /// <summary>
        /// 付费档位只能买一次（记在领奖标记上）
        /// </summary>
        public bool SellOnce { get; set; }

        /// <summary>
        /// 每期可参加的次数
        /// </summary>
        public int Times { get; set; }

        /// <summary>
        /// 结束前停止参加、留给结算的时间（秒）
        /// </summary>
        public int SettleTime { get; set; }

        public int HolyItemLv { get; set; }

        /// <summary>
        /// A new ThemeGroup is built on every access.
        /// </summary>
        public ThemeGroup Group => new ThemeGroup(this.GroupId);

        /// <summary>
        /// 跨服活动（由 Zone 服撮合）
        /// </summary>
        public bool Cross { get; set; }

        /// <summary>
        /// 关卡掉落的概率（百分比）
        /// </summary>
        public int DropProp { get; set; }

        /// <summary>
        /// An empty string comes back as null.
        /// </summary>
        public string GetEntityType() => string.IsNullOrEmpty(this.EntityType) ? null : this.EntityType;

        public string GetHandlerType() => string.IsNullOrEmpty(this.Handler) ? null : this.Handler;

        /// <summary>
        /// Upgrading is possible only when a charge item is configured.
        /// </summary>
        public bool CanUpgrade() => !string.IsNullOrEmpty(this.ChargeItem);

        public int[] GetItems() => this.Items ?? new int[0];

        /// <summary>
        /// Items[0] is read only after GetItems has found a non-empty array, so a null Items gives
        /// 0.
        /// </summary>
        public int GetItem() => this.GetItems().Length > 0 ? this.Items[0] : 0;

        public int GetItem2() => this.GetItems().Length > 1 ? this.Items[1] : 0;

        public int GetCostItem() => this.CostItem;

        /// <summary>
        /// Null when Category is empty; otherwise the cached table of that name.
        /// </summary>
        public ThemeConfigCategory GetCategory() => ThemeConfigCategory.Load<ThemeConfigCategory>(this.Category);

        /// <summary>
        /// Null when Category2 is empty or when the table cached under that name is not a T.
        /// </summary>
        public T GetCategory2<T>() where T : ThemeConfigCategory, new() => ThemeConfigCategory.Load<T>(this.Category2);

        public T GetCategory3<T>() where T : ThemeConfigCategory, new() => ThemeConfigCategory.Load<T>(this.Category3);

        /// <summary>
        /// Null when TaskConfig is empty.
        /// </summary>
        public ThemeTaskConfigCategory GetTaskCategory() => ThemeTaskConfigCategory.Load(this.TaskConfig);

        /// <summary>
        /// 当前阶段的开始时间
        /// </summary>
        public long GetStepTime(Theme theme)
        {
            // Without steps, the whole theme is one step starting at theme.StartTime.
            if (this.StepTime <= 0)
            {
                return theme.StartTime;
            }
            // Rounds elapsed time down to whole steps: with StartTime 1000, StepTime 3600 and Now
            // 8500, 7500 / 3600 = 2 steps, so the current step began at 8200.
            return theme.StartTime + (long)(DateMgr.Game.Now - theme.StartTime) / this.StepTime * this.StepTime;
        }

        public long GetStepEndTime(Theme theme)
        {
            // A step ends one StepTime after it starts, but never after theme.EndTime: 8200 + 3600
            // = 11800, cut to EndTime if that comes earlier.
            return this.StepTime <= 0 ? theme.EndTime : System.Math.Min(this.GetStepTime(theme) + this.StepTime, theme.EndTime);
        }
    }

    public class ThemesConfigCategory : ConfigCategory<ThemesConfigCategory, ThemesConfig>
    {
        /// <summary>
        /// An unknown id counts as not upgradable.
        /// </summary>
        public bool CanUpgrade(int id) => this.Get(id)?.CanUpgrade() ?? false;

        /// <summary>
        /// 某主题类型（ThemeId）的全部活动
        /// </summary>
        public List<ThemesConfig> GetThemeList(int themeId) => this.Values.Where(c => c.ThemeId == themeId).ToList();
    }
}
