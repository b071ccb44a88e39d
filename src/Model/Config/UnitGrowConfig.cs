/*
 * Holds per-unit growth rows: fixed-point gains for each stat, a Model array and a MaxNum.
 * GetValue reads one stat by name through ConfigValue.Get, so callers can choose the field with a
 * string key.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位成长：各属性每级成长值，成长模型（等级,模型 成对）与子单位上限
    /// </summary>
    public class UnitGrowConfig : IConfig
    {
        public int Id { get; set; }
        public int[] Model = new int[0];
        public int MaxNum;
        public Fix64 Hp;
        public Fix64 Atn;
        public Fix64 Int;
        public Fix64 Def;
        public Fix64 Res;
        public Fix64 HitValue;
        public Fix64 DodgeValue;
        public Fix64 Block;

        public Fix64 GetValue(string key)
        {
            return ConfigValue.Get(this, key);
        }
    }

    public class UnitGrowConfigCategory : ConfigCategory<UnitGrowConfigCategory, UnitGrowConfig>
    {

    }
}
