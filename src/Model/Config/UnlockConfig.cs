/*
 * Describes unlockable features as a name, a disable switch, and an unlock type with a value; the
 * category adds nothing beyond the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 功能解锁：解锁条件（UnlockType）与数值
    /// </summary>
    public class UnlockConfig : IConfig
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 关闭的功能不会被解锁
        /// </summary>
        public bool Disable { get; set; }

        /// <summary>
        /// UnlockType：等级要求，或花费金币/钻石
        /// </summary>
        public int UnlockType { get; set; }

        /// <summary>
        /// UnlockValue is read according to UnlockType.
        /// </summary>
        public int UnlockValue { get; set; }
    }

    public class UnlockConfigCategory : ConfigCategory<UnlockConfigCategory, UnlockConfig>
    {
    }
}
