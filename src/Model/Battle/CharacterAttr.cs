/*
 * Collects a unit's attributes by routing each attribute-group value passed to Refresh into
 * BaseAttr entries, which are created on first write and keyed by name or by "key#subKey". The
 * combined keys in the switch are split into pairs. Other "G_...Percent" keys become percent
 * additions to the stripped key. Keys found in ExtAttrConfig go to their sub-key entry, and also
 * to the main key when that sub-key was registered with AddRule. Anything else is added flat.
 * Rules are checked at the moment Refresh runs, so they must be added before RefreshGroup.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位属性：每个属性键汇总各属性组写入的来源。
    /// "Atk" 同时计入 Atn/Int，"Defend" 计入 Def/Res，"G_XxxPercent" 为百分比加成（G_Atk/G_Def 同样成对）；
    /// 扩展属性（ExtAttrConfig）按子键存放，子键符合单位规则时也计入其主属性
    /// </summary>
    public class CharacterAttr
    {
        private readonly Dictionary<string, BaseAttr> m_Attrs = new Dictionary<string, BaseAttr>();

        /// <summary>
        /// Sub-keys registered through AddRule, without duplicates; Init and Dispose empty it.
        /// </summary>
        private readonly List<int> m_Rules = new List<int>();

        public CharacterAttr(UnitConfig config)
        {
        }

        public void Init()
        {
            this.m_Rules.Clear();
        }

        public void AddRule(AttrRule rule)
        {
            if (!this.m_Rules.Contains(rule.SubKey))
            {
                this.m_Rules.Add(rule.SubKey);
            }
        }

        public bool CheckAttr(string key)
        {
            // A key that was written still reports false when its BaseAttr says it does not exist.
            return this.m_Attrs.TryGetValue(key, out BaseAttr attr) && attr.Exist;
        }

        public BaseAttr GetBaseAttr(string key)
        {
            return this.m_Attrs.TryGetValue(key, out BaseAttr attr) ? attr : null;
        }

        public Fix64 Get(string key)
        {
            return this.GetBaseAttr(key)?.Value ?? Fix64.zero;
        }

        public Fix64 Get(string key, int subKey)
        {
            return this.Get(SubKeyName(key, subKey));
        }

        public int GetInt(string key)
        {
            return this.Get(key).int_value;
        }

        public int GetIntBaseValue(string key)
        {
            // Reads the Initial part of the entry rather than its total; zero when the key or its
            // Initial is missing.
            return this.GetBaseAttr(key)?.Initial?.Value.int_value ?? 0;
        }

        public Fix64 GetBaseValue(string key)
        {
            return this.GetBaseAttr(key)?.Initial?.Value ?? Fix64.zero;
        }

        /// <summary>
        /// Example: key "Atk" with sub-key 3 is stored as "Atk#3".
        /// </summary>
        private static string SubKeyName(string key, int subKey) => $"{key}#{subKey}";

        public void Refresh(string key, PropertyValue value)
        {
            switch (key)
            {
                case "Atk":
                    this.Add("Atn", value, false);
                    this.Add("Int", value, false);
                    return;
                case "Defend":
                    this.Add("Def", value, false);
                    this.Add("Res", value, false);
                    return;
                case "G_AtkPercent":
                    this.Add("Atn", value, true);
                    this.Add("Int", value, true);
                    return;
                case "G_DefPercent":
                    this.Add("Def", value, true);
                    this.Add("Res", value, true);
                    return;
            }
            // The four combined keys returned above, so only single-attribute percent keys get
            // here.
            if (key.StartsWith("G_") && key.EndsWith("Percent"))
            {
                // Strips the 2-character prefix and the 7-character suffix: "G_HpPercent" (11
                // chars) gives Substring(2, 2) = "Hp".
                this.Add(key.Substring(2, key.Length - 9), value, true);
                return;
            }
            // Looked up only after the switch and the percent pattern, so a config entry named
            // like one of those is not reached.
            ExtAttrConfig ext = ExtAttrConfigCategory.Instance.GetConfig(key);
            if (ext != null)
            {
                this.Add(SubKeyName(ext.AttrKey, ext.SubKey), value, false);
                // The sub-key entry always gets the value; the main key gets it as well only when
                // the sub-key was registered.
                if (this.m_Rules.Contains(ext.SubKey))
                {
                    this.Add(ext.AttrKey, value, false);
                }
                return;
            }
            this.Add(key, value, false);
        }

        /// <summary>
        /// The percent flag is handed to BaseAttr.Add to mark the value as a percent addition
        /// rather than a flat one.
        /// </summary>
        private void Add(string key, PropertyValue value, bool percent)
        {
            if (!this.m_Attrs.TryGetValue(key, out BaseAttr attr))
            {
                attr = new BaseAttr();
                this.m_Attrs.Add(key, attr);
            }
            attr.Add(value, percent);
        }

        /// <summary>
        /// Feeds each value of each group through Refresh in group order; a null filter lets every
        /// key through, otherwise keys it rejects are skipped.
        /// </summary>
        public void RefreshGroup(AttrGroups groups, Func<string, bool> filter = null)
        {
            foreach (AttrGroup group in groups.Groups)
            {
                foreach (KeyValuePair<string, PropertyValue> pair in group.Values)
                {
                    if (filter == null || filter(pair.Key))
                    {
                        this.Refresh(pair.Key, pair.Value);
                    }
                }
            }
        }

        public void Dispose()
        {
            this.m_Attrs.Clear();
            this.m_Rules.Clear();
        }
    }
}
