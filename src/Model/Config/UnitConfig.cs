/*
 * Unit rows hold stats, type tags, growth, skills and display data; most values are read straight
 * from fields, and extra columns are kept in Other. Helpers classify a unit for draw pools and
 * immunity. The category filters rows by job, race, quality, type and hero flag, and returns fixed
 * defaults for unknown ids.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位配置：基础属性、类型、成长、技能与显示
    /// </summary>
    public class UnitConfig : IConfig
    {
        public int Id { get; set; }
        public string Name;
        public UnitType UnitType;
        public MonsterType MonsterType;
        public UnitRace UnitRace;
        public UnitJob UnitJob;
        public UnitAttr UnitAttr;
        public int Force;
        public int UnitSite = 1;
        public int AtkSite = 3;
        public bool IsHero;
        public bool IsClose;
        public AtkType AtkType;
        public int UnitAtkType;
        public int UnitAI;
        public int[] FloorAI = new int[0];
        public int Quality;

        public int Hp;
        public int Atn;
        public int Int;
        public int Def;
        public int Res;
        public Fix64 Speed;
        public Fix64 AtkSpeed;
        public int Crit;
        public int Block;
        public int BreakBlock;
        public Fix64 AtkArea;
        public Fix64 BodyWidth;
        public int AtkCount;
        public int AtkWave;
        public Fix64 WaveTime;
        public Fix64 SputArea;
        public Fix64 SputDamage;
        public Fix64 HitSputArea;
        public Fix64 HitSputDamage;
        public Fix64 HitValue;
        public Fix64 DodgeValue;
        public int Hatred;
        public int HatredPvP;
        public int Defy;
        public int DefyPvP;

        public int GrowConfig;
        public int Child;
        public int Num;
        public int MaxNum;
        /// <summary>
        /// Skills and Buffs start empty, so a row without these columns gives empty arrays instead
        /// of null.
        /// </summary>
        public int[] Skills = new int[0];
        public int[] Buffs = new int[0];

        public int[] RandomAttrs = new int[0];
        public string ArrowPrefab;
        public string[] ArrowPrefabs = new string[0];
        public Fix64[] ArrowOffset;
        public string Model;
        /// <summary>
        /// Extra columns, read through QueryInt and QueryBoolean.
        /// </summary>
        public DData Other = new DData();

        /// <summary>
        /// 抽卡的档次（SS/SSS/SSSS 英雄）
        /// </summary>
        public ExDrawType ExDrawType;

        /// <summary>
        /// 限定英雄：不进普通召唤池
        /// </summary>
        public bool IsLimitDraw;

        public bool Disable;

        /// <summary>
        /// 可委任给队伍的技能
        /// </summary>
        public int AppointSkill;

        /// <summary>
        /// Both SSS and SSSS count.
        /// </summary>
        public bool IsSSS() => this.ExDrawType == ExDrawType.SSS || this.ExDrawType == ExDrawType.SSSS;

        public UnitQuality GetUnitQuality() => (UnitQuality)this.Quality;

        /// <summary>
        /// 是否属于这一档抽卡（None 与 All 不限）
        /// </summary>
        public bool IsMatchExDrawType(ExDrawType type)
        {
            switch (type)
            {
                case ExDrawType.None:
                case ExDrawType.All:
                    return true;
                // Dimming is judged by the unit's force, not by its ExDrawType.
                case ExDrawType.Dimming:
                    return this.GetUnitForce() == UnitForce.Dimming;
                // Any other draw type must equal the unit's own.
                default:
                    return this.ExDrawType == type;
            }
        }

        public UnitForce GetUnitForce()
        {
            // The stored int is cast straight to UnitForce.
            return (UnitForce)this.Force;
        }

        /// <summary>
        /// 免疫该元素属性的技能（Other.Immunity{属性}）
        /// </summary>
        public int GetImmunityId(UnitAttr attr)
        {
            // The key is built from the enum's number: an attribute whose value is 2 reads the
            // Other key Immunity2.
            return this.Other.QueryInt($"Immunity{(int)attr}");
        }

        public Fix64 GetValue(string key)
        {
            return ConfigValue.Get(this, key);
        }
    }

    public class UnitConfigCategory : ConfigCategory<UnitConfigCategory, UnitConfig>
    {
        public List<int> GetUnitList(UnitJob job)
        {
            // Heroes only, returned as a list of ids.
            return this.Values.Where(c => c.IsHero && c.UnitJob == job).Select(c => c.Id).ToList();
        }

        public List<int> GetUnitList(UnitRace race, Quality quality)
        {
            // Unlike the job filter, this one includes non-heroes; Quality is compared as its
            // integer value.
            return this.Values.Where(c => c.UnitRace == race && c.Quality == (int)quality).Select(c => c.Id).ToList();
        }

        /// <summary>
        /// Returns full rows rather than ids, heroes only.
        /// </summary>
        public List<UnitConfig> GetAllHero() => this.Values.Where(c => c.IsHero).ToList();

        /// <summary>
        /// 0 for an unknown id.
        /// </summary>
        public int GetUnitQuality(int unitId) => this.Get(unitId)?.Quality ?? 0;

        /// <summary>
        /// UnitRace.None for an unknown id.
        /// </summary>
        public UnitRace GetUnitRace(int unitId) => this.Get(unitId)?.UnitRace ?? UnitRace.None;

        /// <summary>
        /// An id without a row counts as disabled.
        /// </summary>
        public bool IsUnitDisable(int unitId, Player player) => this.Get(unitId)?.Disable ?? true;

        public List<int> GetUnitIdList(UnitType type, Quality quality, bool isHero)
        {
            // All three conditions must hold; ids come back in Values order.
            return this.Values.Where(c => c.UnitType == type && c.Quality == (int)quality && c.IsHero == isHero).Select(c => c.Id).ToList();
        }

        /// <summary>
        /// 机器人队伍不用的单位（Other.RobotDisable）
        /// </summary>
        public bool GetRobotDisable(int unitId) => this.Get(unitId)?.Other.QueryBoolean("RobotDisable") ?? true;
    }
}
