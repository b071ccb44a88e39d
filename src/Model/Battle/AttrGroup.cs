/*
 * One source of attribute values keyed by name. Each key gets a pooled PropertyValue on its first
 * write, and that value is reported once to the owning AttrGroups through OnAdd, so the owner's
 * callback sees every new value.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一组属性来源（如基础、装备、圣物），每个属性键一个 PropertyValue；新键出现时通知所属的 AttrGroups
    /// </summary>
    public class AttrGroup
    {
        public long Id { get; }

        private readonly AttrGroups m_Owner;

        private readonly Dictionary<string, PropertyValue> m_Values = new Dictionary<string, PropertyValue>();

        public AttrGroup(AttrGroups owner, long id)
        {
            this.m_Owner = owner;
            this.Id = id;
        }

        public PropertyValue GetPValue(string key)
        {
            if (!this.m_Values.TryGetValue(key, out PropertyValue value))
            {
                value = PropertyValue.Create(0, true);
                this.m_Values.Add(key, value);
                this.m_Owner.OnAdd(key, value);
            }
            return value;
        }

        public Fix64 GetValue(string key)
        {
            // Reading never creates an entry: an unknown key gives zero and the owner is not
            // notified.
            return this.m_Values.TryGetValue(key, out PropertyValue value) ? value.Value : Fix64.zero;
        }

        public void SetAttr(string key, Fix64 value)
        {
            this.GetPValue(key).Value = value;
        }

        public void AddAttr(string key, Fix64 value)
        {
            this.GetPValue(key).Value += value;
        }

        public IEnumerable<KeyValuePair<string, PropertyValue>> Values => this.m_Values;

        /// <summary>
        /// 清零（来源仍留在单位属性上，值为 0）
        /// </summary>
        public void Clear()
        {
            // Values are set to zero, not removed, so the PropertyValue objects already handed out
            // through OnAdd remain the same objects and now read zero.
            foreach (PropertyValue value in this.m_Values.Values)
            {
                value.Value = Fix64.zero;
            }
        }
    }
}
