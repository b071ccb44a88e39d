using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    public class UnitConfig : IConfig
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public UnitType UnitType { get; set; }

        public UnitRace UnitRace { get; set; }

        public UnitJob UnitJob { get; set; }

        public UnitAttrType UnitAttr { get; set; }

        /// <summary>
        /// 初始品质
        /// </summary>
        public int Quality { get; set; }

        /// <summary>
        /// 抽卡的档次（SS/SSS/SSSS 英雄）
        /// </summary>
        public ExDrawType ExDrawType { get; set; }

        public UnitForce Force { get; set; }

        /// <summary>
        /// 限定英雄：不进普通召唤池
        /// </summary>
        public bool IsLimitDraw { get; set; }

        public bool Disable { get; set; }

        /// <summary>
        /// 可委任给队伍的技能
        /// </summary>
        public int AppointSkill { get; set; }

        /// <summary>
        /// 英雄：领袖（Charger）与守卫（Guard）
        /// </summary>
        public bool IsHero => this.UnitType == UnitType.Charger || this.UnitType == UnitType.Guard;

        public bool IsSSS() => this.ExDrawType == ExDrawType.SSS || this.ExDrawType == ExDrawType.SSSS;

        public UnitForce GetUnitForce() => this.Force;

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
                case ExDrawType.Dimming:
                    return this.Force == UnitForce.Dimming;
                default:
                    return this.ExDrawType == type;
            }
        }
    }

    public class UnitConfigCategory : ConfigCategory<UnitConfigCategory, UnitConfig>
    {
        public List<int> GetUnitList(UnitJob job)
        {
            return this.Values.Where(c => c.IsHero && c.UnitJob == job).Select(c => c.Id).ToList();
        }

        public List<int> GetUnitList(UnitRace race, Quality quality)
        {
            return this.Values.Where(c => c.UnitRace == race && c.Quality == (int)quality).Select(c => c.Id).ToList();
        }

        public int GetUnitQuality(int unitId) => this.Get(unitId)?.Quality ?? 0;

        public UnitRace GetUnitRace(int unitId) => this.Get(unitId)?.UnitRace ?? UnitRace.None;

        public bool IsUnitDisable(int unitId, Player player) => this.Get(unitId)?.Disable ?? true;
    }
}
