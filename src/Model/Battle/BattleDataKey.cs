/*
 * Constant string keys for entries in a unit's battle data. Each value is the same text as its
 * field name.
 */
namespace ETHotfix
{
    /// <summary>
    /// 单位战斗数据的键
    /// </summary>
    public static class BattleDataKey
    {
        public const string DelayRelive = "DelayRelive";
        public const string Motion_Attack = "Motion_Attack";
        public const string Motion_Move = "Motion_Move";
        public const string Motion_Skill = "Motion_Skill";
    }
}
