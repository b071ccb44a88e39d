/*
 * Keeps a unit's abilities by AbilityTag, each a MultAbility with a total and separate per-sub-key
 * values. Reads never create entries, so a tag that was never written reads as zero. The add
 * methods go through GetAbility, which creates the entry on first use. CheckAbility only reports
 * an ability when its total is above zero, so zero or negative totals count as absent.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位能力：按标签累加的数值，可按子键（目标的种族、职业、层...）细分
    /// </summary>
    public class CharacterAbility
    {
        private readonly Dictionary<AbilityTag, MultAbility> m_Abilities = new Dictionary<AbilityTag, MultAbility>();

        public CharacterAbility(UnitData unitData)
        {
        }

        public MultAbility GetAbility(AbilityTag tag)
        {
            // A missing tag gets a new MultAbility stored and returned, so callers can write to it
            // directly.
            if (!this.m_Abilities.TryGetValue(tag, out MultAbility ability))
            {
                ability = new MultAbility();
                this.m_Abilities.Add(tag, ability);
            }
            return ability;
        }

        public bool CheckAbility(AbilityTag tag)
        {
            return this.GetAbilityValue(tag) > Fix64.zero;
        }

        public Fix64 GetAbilityValue(AbilityTag tag)
        {
            return this.m_Abilities.TryGetValue(tag, out MultAbility ability) ? ability.Value : Fix64.zero;
        }

        public Fix64 GetAbilityValue(AbilityTag tag, int subKey)
        {
            return this.m_Abilities.TryGetValue(tag, out MultAbility ability) ? ability.GetAbilityValue(subKey) : Fix64.zero;
        }

        public void AddAbility(AbilityTag tag, Fix64 value)
        {
            // Adds to the total only; sub-key values are kept apart and are not summed into it.
            this.GetAbility(tag).Value += value;
        }

        public void AddAbility(AbilityTag tag, int subKey, Fix64 value)
        {
            this.GetAbility(tag).AddAbility(subKey, value);
        }

        public void Dispose()
        {
            this.m_Abilities.Clear();
        }
    }
}
