/*
 * A theme activity's tier tables: each row is one tier with its unlock condition, price or
 * product, and rewards, and JSON columns without a matching member stay readable through QueryInt.
 * ThemeConfigCategory.Load reads a table by name once, picks the category class and row class from
 * that name, and caches the result. EndInit then indexes the rows by Group and No, and every
 * lookup goes through that index, using group 0 when no group is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ETModel
{
    /// <summary>
    /// 主题活动分表的一行：组 Group 内的第 No 档。Cond 为完成条件（活动进度），Items/VipItems 为奖励（id, 数量成对），
    /// Price 为钻石价，Product/Product2 为充值商品（第二个为限时的另一价位，SaleEnd 之前可买），
    /// CostItems/CostNums 为兑换消耗，Limit 为限购次数（0 不限），Custom 为自选奖励的可选道具；
    /// 表中其他列由 QueryInt 读取
    /// </summary>
    public class ThemeConfig : IConfig
    {
        public int Id { get; set; }

        public int No { get; set; }

        public int Group { get; set; }

        public string Name { get; set; }

        public int Cond { get; set; }

        public int Price { get; set; }

        public string Product { get; set; }

        public string Product2 { get; set; }

        public int SaleEnd { get; set; }

        public int Worth { get; set; }

        public int Limit { get; set; }

        public int[] Custom { get; set; } = new int[0];

        public int[] CostItems { get; set; } = new int[0];

        public int[] CostNums { get; set; } = new int[0];

        public int[] Items { get; set; }

        public int[] VipItems { get; set; }

        /// <summary>
        /// Collects every JSON property that has no matching member; QueryInt reads from here.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Columns { get; set; }

        public bool IsCharge => !string.IsNullOrEmpty(this.Product);

        public bool IsFree() => !this.IsCharge && this.Price <= 0;

        /// <summary>
        /// A SaleEnd of zero or below means the sale never ends.
        /// </summary>
        public bool IsInSale() => this.SaleEnd <= 0 || DateMgr.Game.Now < this.SaleEnd;

        /// <summary>
        /// 档位已解锁：活动进度达到条件
        /// </summary>
        public bool IsUnlock(Role role, Theme theme) => theme.ProgValue >= this.Cond;

        /// <summary>
        /// Gives 0 when no extra columns were read or the key is absent.
        /// </summary>
        public int QueryInt(string key) => this.Columns != null && this.Columns.TryGetValue(key, out JToken value) ? value.Value<int>() : 0;

        /// <summary>
        /// 基础奖励
        /// </summary>
        public List<BonusInfo> GetBasicBonusInfo() => BonusInfo.BuildList(this.Items);

        public List<BonusInfo> GetVipBonusInfos() => BonusInfo.BuildList(this.VipItems);

        /// <summary>
        /// 全部奖励：基础加 VIP
        /// </summary>
        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items).Concat(BonusInfo.BuildList(this.VipItems)).ToList();

        /// <summary>
        /// 实际发放的奖励：全部奖励按道具合并
        /// </summary>
        public List<BonusInfo> GetFinalBonusInfos()
        {
            // Sums the amounts per item id, in order of first appearance: 100 of item 5 in Items
            // plus 50 of item 5 in VipItems give a single entry of 150.
            return this.GetBonusInfos().GroupBy(b => b.ClassId).Select(g => BonusInfo.Build(g.Key, g.Sum(b => b.Amount))).ToList();
        }

        /// <summary>
        /// Null when the basic reward list is empty.
        /// </summary>
        public BonusInfo GetFirstBonus() => this.GetBasicBonusInfo().FirstOrDefault();
    }

    /// <summary>
    /// 一张主题活动分表（config/{表名}.json），按表名缓存；表名 Xxx 或 Xxx_后缀 对应类 XxxCategory（有则用它，行类型为它的 RowType）
    /// </summary>
    public class ThemeConfigCategory : ACategory<ThemeConfig>
    {
        /// <summary>
        /// Loaded tables keyed by full table name and shared by every caller.
        /// </summary>
        private static readonly Dictionary<string, ThemeConfigCategory> s_Categories = new Dictionary<string, ThemeConfigCategory>();

        /// <summary>
        /// Group → (No → row). The outer map is sorted by group, and each inner map is filled in
        /// ascending No.
        /// </summary>
        private readonly SortedDictionary<int, Dictionary<int, ThemeConfig>> m_Groups = new SortedDictionary<int, Dictionary<int, ThemeConfig>>();

        protected virtual Type RowType => typeof(ThemeConfig);

        public static T Load<T>(string name) where T : ThemeConfigCategory, new()
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (!s_Categories.TryGetValue(name, out ThemeConfigCategory category))
            {
                // Only the part of the name before the first underscore is used: both
                // "ThemeChapterConfig" and "ThemeChapterConfig_2" resolve to
                // ThemeChapterConfigCategory in this assembly.
                Type type = typeof(ThemeConfigCategory).Assembly.GetType($"ETModel.{name.Split('_')[0]}Category");
                // A class found this way is used only if it is a T; otherwise a plain T is
                // created.
                category = type != null && typeof(T).IsAssignableFrom(type) ? (ThemeConfigCategory)Activator.CreateInstance(type) : new T();
                // Rows are deserialized as a list of the chosen category's RowType; without text
                // the table is empty.
                IEnumerable rows = ConfigHelper.ExistText(name)
                    ? (IEnumerable)JsonConvert.DeserializeObject(ConfigHelper.GetText(name), typeof(List<>).MakeGenericType(category.RowType), DData.Settings)
                    : new ThemeConfig[0];
                category.Load(rows.Cast<ThemeConfig>());
                s_Categories[name] = category;
            }
            // The cache is keyed by name alone, so a later call with a T unrelated to the cached
            // category gets null.
            return category as T;
        }

        protected override void EndInit()
        {
            this.m_Groups.Clear();
            // Ordering by ascending No fills the inner maps in No order; if a group repeats a No,
            // the later row replaces the earlier one.
            foreach (ThemeConfig config in this.Values.OrderBy(c => c.No))
            {
                if (!this.m_Groups.TryGetValue(config.Group, out Dictionary<int, ThemeConfig> group))
                {
                    this.m_Groups[config.Group] = group = new Dictionary<int, ThemeConfig>();
                }
                group[config.No] = config;
            }
        }

        /// <summary>
        /// 分组数（可选的轮换方案数）
        /// </summary>
        public int MaxLoops => this.m_Groups.Count;

        public ThemeConfig GetConfig(int no) => this.GetConfig(no, 0);

        public ThemeConfig GetConfig(int no, int group)
        {
            return this.m_Groups.TryGetValue(group, out Dictionary<int, ThemeConfig> configs) && configs.TryGetValue(no, out ThemeConfig config) ? config : null;
        }

        /// <summary>
        /// 一组的各档，按 No 升序
        /// </summary>
        public Dictionary<int, ThemeConfig> GetConfigs(int group = 0)
        {
            // A missing group yields a new empty map, never null.
            return this.m_Groups.TryGetValue(group, out Dictionary<int, ThemeConfig> configs) ? configs : new Dictionary<int, ThemeConfig>();
        }

        public ThemeConfig GetFirst(int group = 0) => this.GetConfigs(group).Values.FirstOrDefault();

        /// <summary>
        /// DefaultIfEmpty makes an empty or missing group return 0.
        /// </summary>
        public int GetMaxNo(int group = 0) => this.GetConfigs(group).Keys.DefaultIfEmpty().Max();

        public ThemeConfig[] GetValues() => this.GetConfigs(0).Values.ToArray();
    }
}
