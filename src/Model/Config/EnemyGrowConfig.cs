/*
 * Holds enemy stat multipliers keyed by battle type and level. GetConfig picks the row for a
 * battle type whose level is the highest not above the given level, and GetValue reads one
 * multiplier by key through ConfigValue.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 敌方成长：战斗类型与等级对应的属性倍数
    /// </summary>
    public class EnemyGrowConfig : IConfig
    {
        public int Id { get; set; }
        public int BattleType;
        public int Level;
        public Fix64 Hp;
        public Fix64 Atn;
        public Fix64 Int;
        public Fix64 Def;
        public Fix64 Res;
        public Fix64 Damage;
        public Fix64 DamageReduce;

        public Fix64 GetValue(string key)
        {
            return ConfigValue.Get(this, key);
        }
    }

    public class EnemyGrowConfigCategory : ConfigCategory<EnemyGrowConfigCategory, EnemyGrowConfig>
    {
        /// <summary>
        /// 该战斗类型不高于 level 的最高一档
        /// </summary>
        public EnemyGrowConfig GetConfig(int battleType, int level)
        {
            EnemyGrowConfig result = null;
            foreach (EnemyGrowConfig config in this.Values)
            {
                // Example: with rows at levels 1, 10 and 20, level 15 gives the level 10 row. A
                // level below 1, or a battle type with no rows, returns null.
                if (config.BattleType == battleType && config.Level <= level && (result == null || config.Level > result.Level))
                {
                    result = config;
                }
            }
            return result;
        }
    }
}
