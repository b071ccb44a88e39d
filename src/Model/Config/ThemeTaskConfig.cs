/*
 * Task tables of theme activities: each row counts one task type toward Cond and pays out Items.
 * Load reads a table by name once, picks the row class from that name, and caches the category by
 * name. GetTasks returns either all rows or the rows of one group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ETModel
{
    /// <summary>
    /// 主题活动的任务：任务类型 Type（AddThemeProg 的类型）累计到 Cond 完成，Arg 大于 0 时只计参数不低于它的进度；
    /// Items 为奖励（id, 数量成对），IsFree 的任务不参与一键领取
    /// </summary>
    public class ThemeTaskConfig : IConfig
    {
        public int Id { get; set; }

        public int Group { get; set; }

        public int Type { get; set; }

        public int Arg { get; set; }

        public int Cond { get; set; }

        public bool IsFree { get; set; }

        public int[] Items { get; set; }

        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items);
    }

    /// <summary>
    /// 一张主题活动任务表（config/{表名}.json），按表名缓存
    /// </summary>
    public class ThemeTaskConfigCategory : ACategory<ThemeTaskConfig>
    {
        /// <summary>
        /// Cache keyed by full table name, one category per name.
        /// </summary>
        private static readonly Dictionary<string, ThemeTaskConfigCategory> s_Categories = new Dictionary<string, ThemeTaskConfigCategory>();

        public static ThemeTaskConfigCategory Load(string name)
        {
            // An empty name gives null, and nothing is cached.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (!s_Categories.TryGetValue(name, out ThemeTaskConfigCategory category))
            {
                // 表名 Xxx 或 Xxx_后缀 对应行类 Xxx（有则用它）
                Type rowType = typeof(ThemeTaskConfig).Assembly.GetType($"ETModel.{name.Split('_')[0]}");
                // A class of that name that does not derive from ThemeTaskConfig is ignored.
                rowType = rowType != null && typeof(ThemeTaskConfig).IsAssignableFrom(rowType) ? rowType : typeof(ThemeTaskConfig);
                category = new ThemeTaskConfigCategory();
                // The JSON is read as a list of the chosen row class; without text the category is
                // empty.
                category.Load(ConfigHelper.ExistText(name)
                    ? ((IEnumerable)JsonConvert.DeserializeObject(ConfigHelper.GetText(name), typeof(List<>).MakeGenericType(rowType), DData.Settings)).Cast<ThemeTaskConfig>()
                    : new List<ThemeTaskConfig>());
                s_Categories[name] = category;
            }
            return category;
        }

        public Dictionary<int, ThemeTaskConfig> GetTasks() => this.m_Configs;

        /// <summary>
        /// Builds a new list on each call; an unknown group gives an empty list.
        /// </summary>
        public List<ThemeTaskConfig> GetTasks(int group) => this.Values.Where(c => c.Group == group).ToList();
    }
}
