/*
 * Plain data for one conditional bonus; the class holds fields only and has no logic of its own.
 */
namespace ETHotfix
{
    /// <summary>
    /// 条件属性：目标满足条件（Buff、计数、英雄数...）时加成 Value
    /// </summary>
    public class ComposeBattleAttr
    {
        public int Type;
        public int UnitMatchType;
        public int ConditionType;
        public int ComposeId;
        public long LongComposeId;
        public Fix64 Value;
        public string ComposeKey;
    }
}
