/*
 * One ability's total plus separate per-sub-key values; the two are independent, since adding to a
 * sub-key never touches Value.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一项能力：总值与按子键（种族、职业、层...的编码）分开的值
    /// </summary>
    public class MultAbility
    {
        public Fix64 Value;

        private readonly Dictionary<int, Fix64> m_Values = new Dictionary<int, Fix64>();

        public Fix64 GetAbilityValue(int subKey)
        {
            return this.m_Values.TryGetValue(subKey, out Fix64 value) ? value : Fix64.zero;
        }

        public void AddAbility(int subKey, Fix64 value)
        {
            // An unknown sub-key starts from zero, so its first add stores the value itself.
            this.m_Values[subKey] = this.GetAbilityValue(subKey) + value;
        }
    }
}
