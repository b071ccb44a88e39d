/*
 * Holds the combat power coefficient of each attribute, optionally tied to one UnitType, and looks
 * coefficients up by unit type or by key.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 属性的战力系数
    /// </summary>
    public class AttrPowerConfig : IConfig
    {
        public int Id { get; set; }
        public string Key;
        public Fix64 Power;
        public UnitType UnitType;
    }

    public class AttrPowerConfigCategory : ConfigCategory<AttrPowerConfigCategory, AttrPowerConfig>
    {
        public List<(string, Fix64)> GetAttrs(UnitType unitType)
        {
            List<(string, Fix64)> attrs = new List<(string, Fix64)>();
            foreach (AttrPowerConfig config in this.Values)
            {
                // UnitType.None rows apply to every unit type, so the result is those rows plus
                // the rows matching unitType.
                if (config.UnitType == UnitType.None || config.UnitType == unitType)
                {
                    attrs.Add((config.Key, config.Power));
                }
            }
            return attrs;
        }

        public Fix64 GetAttrPower(string key)
        {
            // Returns the Power of the first row with this key whatever its UnitType, and an
            // unknown key counts as zero power.
            foreach (AttrPowerConfig config in this.Values)
            {
                if (config.Key == key)
                {
                    return config.Power;
                }
            }
            return Fix64.zero;
        }
    }
}
