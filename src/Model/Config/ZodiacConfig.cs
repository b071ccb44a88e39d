using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 星座的一颗星：所属职业、种类、最高等级与等级组（ZodiacAttrConfig.Group）
    /// </summary>
    public class ZodiacConfig : IConfig
    {
        public int Id { get; set; }

        public UnitJob Job { get; set; }

        public ZodiacType Type { get; set; }

        public int MaxLv { get; set; }

        public int Group { get; set; }
    }

    public class ZodiacConfigCategory : ConfigCategory<ZodiacConfigCategory, ZodiacConfig>
    {
        public List<ZodiacConfig> GetJobAttrs(UnitJob job) => this.Values.Where(c => c.Job == job).ToList();
    }
}
