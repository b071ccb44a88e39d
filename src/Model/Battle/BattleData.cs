/*
 * Keeps one unit's or team's battle-time data: skill levels, behaviour-tree ids, the bound
 * attribute groups and a free-form DData store for other counters and thresholds. Groups stays
 * null until BindAttribGroup is called, and SetSpecialAttr writes straight into it. The
 * skill-effect counters and the low/high HP and distance bonuses all live in the same store under
 * composed keys. For each threshold key, the damage bonus is read from the same key with "Damage"
 * appended.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位（或队伍）在战斗中的数据：技能及等级、行为树、条件属性、常驻 Buff、其它计数
    /// </summary>
    public class BattleData
    {
        public UnitData UnitData { get; private set; }

        public AttrGroups Groups { get; private set; }

        public Dictionary<int, int> Skills { get; } = new Dictionary<int, int>();

        public List<string> Behaves { get; } = new List<string>();

        public List<ComposeBattleAttr> ComposeBattleAttrs { get; } = new List<ComposeBattleAttr>();

        public BattleBuffs Buffs { get; } = new BattleBuffs();

        /// <summary>
        /// Backing store for every Query*, Set* and RemoveOther call, for the SkillEffect counters
        /// and for the Below/Above thresholds. Dispose empties it.
        /// </summary>
        private readonly DData m_Other = new DData();

        public bool IsAtkUnit;
        public Fix64 CfgAtkSpeed;
        public int Hatred;
        public int Defy;
        public Fix64 OnceShieldAdd;
        /// <summary>
        /// Counts landed shots. BulletFactory.Hit adds one after the crit roll, just before it
        /// applies the damage.
        /// </summary>
        public int AtkNums;
        /// <summary>
        /// 大于 0 时不能释放技能
        /// </summary>
        public int CantRelease;

        public static BattleData Create(UnitData unitData, bool isUnit)
        {
            // Only the unit data is stored here; Groups must still be bound through
            // BindAttribGroup.
            return new BattleData { UnitData = unitData };
        }

        public void BindAttribGroup(AttrGroups groups)
        {
            this.Groups = groups;
        }

        public void Dispose()
        {
            // Drops the links to the unit and its attribute groups, then empties the skill table
            // and the counter store.
            this.UnitData = null;
            this.Groups = null;
            this.Skills.Clear();
            this.m_Other.Clear();
        }

        public int QueryInt(string key) => this.m_Other.QueryInt(key);

        public bool QueryBoolean(string key) => this.m_Other.QueryBoolean(key);

        public Fix64 QueryFix64(string key) => this.m_Other.QueryFix64(key);

        /// <summary>
        /// Same lookup as QueryLong, because skill ids are stored as long values.
        /// </summary>
        public long QuerySkillId(string key) => this.m_Other.QueryLong(key);

        public long QueryLong(string key) => this.m_Other.QueryLong(key);

        public bool ExistKey(string key) => this.m_Other.ContainsKey(key);

        public void SetOther(string key, object value)
        {
            this.m_Other[key] = value;
        }

        public void SetBoolean(string key, bool value) => this.m_Other.SetBoolean(key, value);

        public void RemoveOther(string key) => this.m_Other.Remove(key);

        /// <summary>
        /// 技能整场生效一次，返回是否已达 maxTimes 次
        /// </summary>
        public bool UpdateSkillEffectTimes(int skillId, int maxTimes)
        {
            // Stores the cap under "SkillEffectMax" + id so that IsSkillMaxLimit can test it later
            // without being given maxTimes.
            this.m_Other.SetInt("SkillEffectMax" + skillId, maxTimes);
            // The result compares the value AddInt returns for "SkillEffectTimes" + id against the
            // cap just stored.
            return this.m_Other.AddInt("SkillEffectTimes" + skillId) >= maxTimes;
        }

        public bool IsSkillMaxLimit(int skillId)
        {
            int max = this.m_Other.QueryInt("SkillEffectMax" + skillId);
            // A stored cap of 0 or less counts as unlimited, so this answers false until
            // UpdateSkillEffectTimes has stored a positive maxTimes.
            return max > 0 && this.m_Other.QueryInt("SkillEffectTimes" + skillId) >= max;
        }

        /// <summary>
        /// 设置技能等级，add 时取较高的等级
        /// </summary>
        public void UpdateSkills(int skillId, int level, bool add = false)
        {
            // With add, an existing level that is equal or higher wins. For example, with level 3
            // stored, UpdateSkills(id, 2, true) keeps 3, but without add the level becomes 2.
            if (add && this.Skills.TryGetValue(skillId, out int old) && old >= level)
            {
                return;
            }
            this.Skills[skillId] = level;
        }

        public void UpdateBehave(string behaveId)
        {
            // Each behaviour id is kept once, in first-added order.
            if (!this.Behaves.Contains(behaveId))
            {
                this.Behaves.Add(behaveId);
            }
        }

        /// <summary>
        /// 指定基础属性值（替换或累加到基础组 30）
        /// </summary>
        public void SetSpecialAttr(string key, Fix64 value, bool add = false)
        {
            // Both branches target attribute group 30. With add the value goes through Refresh;
            // otherwise SetGroupValue writes it directly.
            if (add)
            {
                this.Groups.Refresh(30, key, value);
            }
            else
            {
                this.Groups.SetGroupValue(30, key, value, true);
            }
        }

        public void SetSpecialAttr(string key, DData data, bool add = false, bool percent = false)
        {
            // A missing DData or key leaves the attribute untouched instead of writing zero.
            if (data == null || !data.ContainsKey(key))
            {
                return;
            }
            Fix64 value = data.QueryFix64(key);
            // With percent the value is divided by 100, so a table value of 15 becomes 0.15.
            this.SetSpecialAttr(key, percent ? value / Fix64.hundred : value, add);
        }

        /// <summary>
        /// Below pays the bonus stored under key + "Damage" when value is at or under the threshold
        /// stored under key; Above does the same at or over it. For example, with LowHp 30 and
        /// LowHpDamage 0.2, hpPercent 25 yields 0.2 and hpPercent 40 yields zero.
        /// </summary>
        private Fix64 Below(string key, Fix64 value) => value <= this.m_Other.QueryFix64(key) ? this.m_Other.QueryFix64(key + "Damage") : Fix64.zero;

        private Fix64 Above(string key, Fix64 value) => value >= this.m_Other.QueryFix64(key) ? this.m_Other.QueryFix64(key + "Damage") : Fix64.zero;

        /// <summary>
        /// 自身血量百分比不高于 LowHpSelf 时的增伤
        /// </summary>
        public Fix64 GetLowHpSelfDamage(int hpPercent) => this.Below("LowHpSelf", hpPercent);

        /// <summary>
        /// Own HP percent at or above HighHpSelf gives the HighHpSelfDamage bonus.
        /// </summary>
        public Fix64 GetHighHpSelfDamage(int hpPercent) => this.Above("HighHpSelf", hpPercent);

        /// <summary>
        /// 目标血量百分比不高于 LowHp 时的增伤
        /// </summary>
        public Fix64 GetLowHpDamage(int hpPercent) => this.Below("LowHp", hpPercent);

        /// <summary>
        /// Target HP percent at or above HighHp gives the HighHpDamage bonus.
        /// </summary>
        public Fix64 GetHighHpDamage(int hpPercent) => this.Above("HighHp", hpPercent);

        /// <summary>
        /// 与目标距离不超过 LowDist 时的增伤
        /// </summary>
        public Fix64 GetLowDistDamage(Fix64 dist) => this.Below("LowDist", dist);

        /// <summary>
        /// Distance at or beyond HighDist gives the HighDistDamage bonus.
        /// </summary>
        public Fix64 GetHighDistDamage(Fix64 dist) => this.Above("HighDist", dist);
    }
}
