/*
 * Combines attribute sources: flat values are summed, and the sum is multiplied by one plus the
 * sum of the percent sources. Sources are held by reference, so Value always reflects their
 * current numbers.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 单位的一个属性：数值来源相加，再乘以 1 + 百分比来源之和；Initial 为最先写入的基础来源
    /// </summary>
    public class BaseAttr
    {
        public PropertyValue Initial { get; private set; }

        private readonly List<PropertyValue> m_Values = new List<PropertyValue>();

        private readonly List<PropertyValue> m_Percents = new List<PropertyValue>();

        public void Add(PropertyValue value, bool percent)
        {
            List<PropertyValue> list = percent ? this.m_Percents : this.m_Values;
            // Adding the same PropertyValue to a list a second time is ignored, so no source is
            // counted twice.
            if (list.Contains(value))
            {
                return;
            }
            list.Add(value);
            // Only a flat source can become Initial, and only the first one added.
            if (!percent && this.Initial == null)
            {
                this.Initial = value;
            }
        }

        public bool Exist => this.m_Values.Count > 0 || this.m_Percents.Count > 0;

        public Fix64 Value
        {
            get
            {
                Fix64 value = Fix64.zero;
                foreach (PropertyValue item in this.m_Values)
                {
                    value += item.Value;
                }
                // For example, flat 100 and 50 with percents 0.2 and -0.1 give 150 * 1.1 = 165.
                // With no percent sources the sum is returned unscaled.
                if (this.m_Percents.Count > 0)
                {
                    Fix64 percent = Fix64.one;
                    foreach (PropertyValue item in this.m_Percents)
                    {
                        percent += item.Value;
                    }
                    value *= percent;
                }
                return value;
            }
        }
    }
}
