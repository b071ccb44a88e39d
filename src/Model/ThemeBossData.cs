/*
 * Holds the shared boss state for one theme period as keys in its own data map, with typed
 * properties over those keys. The TrySet helpers copy one key from incoming data and return true
 * only when the stored value actually changed.
 */
namespace ETModel
{
    /// <summary>
    /// 活动 Boss 一期的全服状态（跨服同步）：阶段 step、同步时间 time、全服累计伤害 damage、本阶段目标 target
    /// </summary>
    public class ThemeBossData : ThemeModuleData
    {
        public int Stage { get => this.QueryInt("step"); set => this["step"] = value; }

        public long ServerTime { get => this.QueryLong("time"); set => this["time"] = value; }

        public long Damage { get => this.QueryLong("damage"); set => this["damage"] = value; }

        public long TargetDamage { get => this.QueryLong("target"); set => this["target"] = value; }

        /// <summary>
        /// data 有 key 且与现值不同时改为它的值
        /// </summary>
        public bool TrySetInt(DData data, string key)
        {
            // A missing key and an equal value both return false without writing, so an absent key
            // never resets the current value to 0.
            if (!data.ContainsKey(key) || data.QueryInt(key) == this.QueryInt(key))
            {
                return false;
            }
            this[key] = data.QueryInt(key);
            return true;
        }

        public bool TrySetLong(DData data, string key)
        {
            // Same rule as TrySetInt, but compared and stored as long, which is what time, damage
            // and target use.
            if (!data.ContainsKey(key) || data.QueryLong(key) == this.QueryLong(key))
            {
                return false;
            }
            this[key] = data.QueryLong(key);
            return true;
        }
    }
}
