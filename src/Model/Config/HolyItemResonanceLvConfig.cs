/*
 * Rows keyed by level that pair attribute names with Fix64 values. GetAttrs zips the two parallel
 * arrays into a new dictionary on each call.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 圣物核心馆等级加成（Id 为等级）
    /// </summary>
    public class HolyItemResonanceLvConfig : IConfig
    {
        public int Id { get; set; }
        public string[] Attrs = new string[0];
        public Fix64[] Values = new Fix64[0];

        public Dictionary<string, Fix64> GetAttrs()
        {
            Dictionary<string, Fix64> attrs = new Dictionary<string, Fix64>();
            // The loop stops at the shorter array, so unpaired names or values are dropped. A
            // repeated name keeps its last value: Attrs [a, b, a] with Values [1, 2, 3] gives a=3,
            // b=2.
            for (int i = 0; i < this.Attrs.Length && i < this.Values.Length; i++)
            {
                attrs[this.Attrs[i]] = this.Values[i];
            }
            return attrs;
        }
    }

    public class HolyItemResonanceLvConfigCategory : ConfigCategory<HolyItemResonanceLvConfigCategory, HolyItemResonanceLvConfig>
    {

    }
}
