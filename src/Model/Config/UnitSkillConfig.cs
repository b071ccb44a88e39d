/*
 * Describes a unit skill as a flat row of trigger, targeting, timing, damage, summon and combo
 * settings, with Other for free-form data. Rows convert to and from DData: CopyDB copies a row
 * into a given DData, and the category's Create builds a new config from such data. This lets a
 * skill be copied, edited as data, and turned back into a config. GetSkillKey chooses between the
 * row's BehaviorId and its numeric id.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位技能配置：触发器、选择器、效果链（或行为树）、波数/连击、冷却与伤害
    /// </summary>
    public class UnitSkillConfig : IConfig
    {
        public int Id { get; set; }
        public int MainID;
        public SkillType SkillType;
        public SkillSubType SkillSubType;
        public SkillReleaseType SkillReleaseType;
        public string SkillTriggerType;
        public RefTriggerType RefTriggerType;
        public bool IsProxy;
        public int TriggerValue;
        public SelectorType SelectorType;
        public string[] ImpactEffects = new string[0];
        public string BehaviorId;
        public string SkillDeployerType;
        public int AttackAnim;

        /// <summary>
        /// 冷却（秒）
        /// </summary>
        public Fix64 CD;
        /// <summary>
        /// 施放距离，0 为单位攻击距离
        /// </summary>
        public Fix64 Range;
        /// <summary>
        /// 伤害百分比（相对攻击力）
        /// </summary>
        public Fix64 DamagePercent;
        public Fix64 LastTime;
        public Fix64 CheckTime;
        public int ShootCount;
        public Fix64 ShootInterval;
        public Fix64 FlySpeed;
        public int SkillWave;
        public Fix64 SkillWaveTime;
        public int ComboProb;
        public int ComboMax;
        public Fix64 ComboDamage;
        public Fix64 HitBackDist;
        public Fix64 MagicTime;
        public int SummonId;
        public int SummonNum;
        public int SummonUpper;
        public int[] SummonRows = new int[0];
        public Fix64 OtherValue;
        public int[] Buffs = new int[0];
        /// <summary>
        /// Other is a DData holder for values that have no dedicated field; it starts empty rather
        /// than null.
        /// </summary>
        public DData Other = new DData();
        /// <summary>
        /// 行为树取目标时的配置：目标层、是否敌方、范围类型与大小、选择方式、需求、数量
        /// </summary>
        public SkillSite SkillSite = SkillSite.All;
        /// <summary>
        /// IsEnemy and IsDamageSkill default to true, so rows that omit them target enemies and
        /// count as damage skills.
        /// </summary>
        public bool IsEnemy = true;
        public SkillScope SkillScope;
        public Fix64 Area;
        public bool IsRandom;
        public UnitAI UnitAI;
        public SkillRequire SkillRequire;
        public int SkillCount;
        public bool IsDamageSkill = true;
        public bool IsCureSkill;

        public void CopyDB(DData data)
        {
            // Converts this row to a DData and copies it deeply into the given data.
            data.CopyDeeply(DData.ConvertTo<DData>(this), true);
        }

        public void SetExtra(int mainId)
        {
            // SetExtra only records the main skill id in MainID.
            this.MainID = mainId;
        }
    }

    public class UnitSkillConfigCategory : ConfigCategory<UnitSkillConfigCategory, UnitSkillConfig>
    {
        public UnitSkillConfig GetSkill(int id)
        {
            return this.Get(id);
        }

        /// <summary>
        /// 技能的行为树键：配置了行为树用它，否则为技能 id
        /// </summary>
        public string GetSkillKey(int id)
        {
            UnitSkillConfig config = this.Get(id);
            // A null config and an empty BehaviorId both fall back to the id text. For example, id
            // 3001 with no BehaviorId gives the key "3001".
            return string.IsNullOrEmpty(config?.BehaviorId) ? id.ToString() : config.BehaviorId;
        }

        /// <summary>
        /// 由数据生成一份技能配置（复制后修改的技能）
        /// </summary>
        public UnitSkillConfig Create(DData data)
        {
            // The result is a new config that is not stored in the category, so Get by id still
            // returns the table row.
            return DData.ConvertTo<UnitSkillConfig>(data);
        }
    }
}
