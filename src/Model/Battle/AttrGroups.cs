/*
 * Owns AttrGroup instances by numeric id and passes each group's first creation of a key to the
 * callback given to Create. Groups are created lazily by Ensure, while GetGroup and Clear(group)
 * never create one. The Refresh overloads differ: one clears the whole group and rebuilds it
 * through an action, and the others add a single value onto what the group already holds.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 按编号分组的属性来源（30 基础、33 英雄技能、111-117 装备/圣物/王座/装扮/觉醒/纹章/核心...）
    /// </summary>
    public class AttrGroups
    {
        private readonly Dictionary<long, AttrGroup> m_Groups = new Dictionary<long, AttrGroup>();

        private Action<string, PropertyValue> m_OnAdd;

        public bool IsUnit { get; private set; }

        public static AttrGroups Create(Action<string, PropertyValue> onAdd, bool isUnit)
        {
            return new AttrGroups { m_OnAdd = onAdd, IsUnit = isUnit };
        }

        internal void OnAdd(string key, PropertyValue value)
        {
            this.m_OnAdd?.Invoke(key, value);
        }

        public IEnumerable<AttrGroup> Groups => this.m_Groups.Values;

        public AttrGroup GetGroup(long group)
        {
            return this.m_Groups.TryGetValue(group, out AttrGroup attrGroup) ? attrGroup : null;
        }

        private AttrGroup Ensure(long group)
        {
            if (!this.m_Groups.TryGetValue(group, out AttrGroup attrGroup))
            {
                attrGroup = new AttrGroup(this, group);
                this.m_Groups.Add(group, attrGroup);
            }
            return attrGroup;
        }

        /// <summary>
        /// 清空该组后重新写入
        /// </summary>
        public void Refresh(long group, Action<AttrGroup> action)
        {
            AttrGroup attrGroup = this.Ensure(group);
            attrGroup.Clear();
            action(attrGroup);
        }

        /// <summary>
        /// 向该组累加一个属性
        /// </summary>
        public void Refresh(long group, string key, Fix64 value)
        {
            // A null or empty key is ignored, so no group is created for it.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            this.Ensure(group).AddAttr(key, value);
        }

        public void Refresh(long group, string key, float value)
        {
            this.Refresh(group, key, (Fix64)value);
        }

        public void SetGroupValue(long group, string key, Fix64 value, bool create)
        {
            // When create is false, a missing group makes this call do nothing instead of adding
            // the group.
            AttrGroup attrGroup = create ? this.Ensure(group) : this.GetGroup(group);
            attrGroup?.SetAttr(key, value);
        }

        public void Clear(long group)
        {
            this.GetGroup(group)?.Clear();
        }

        public void Dispose()
        {
            // Empties the map and drops the callback without zeroing any values. An AttrGroup
            // still referenced elsewhere keeps its owner reference, but OnAdd then invokes
            // nothing.
            this.m_Groups.Clear();
            this.m_OnAdd = null;
        }
    }
}
