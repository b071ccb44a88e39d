/*
 * Describes zodiac entries by group, job, type, maximum level and per-level attribute; GetJobAttrs
 * filters all rows by job.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 星宿
    /// </summary>
    public class ZodiacConfig : IConfig
    {
        public int Id { get; set; }
        public int Group;

        /// <summary>
        /// 所属职业、种类与最高等级
        /// </summary>
        public UnitJob Job;
        public ZodiacType Type;
        public int MaxLv;

        /// <summary>
        /// 每级给的属性
        /// </summary>
        public string Attr;
        public Fix64 AttrValue;
    }

    public class ZodiacConfigCategory : ConfigCategory<ZodiacConfigCategory, ZodiacConfig>
    {
        /// <summary>
        /// Builds a new list on every call, so callers may change it without touching the table; a
        /// job with no rows yields an empty list.
        /// </summary>
        public List<ZodiacConfig> GetJobAttrs(UnitJob job) => this.Values.Where(c => c.Job == job).ToList();
    }
}
