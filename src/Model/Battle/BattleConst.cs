/*
 * Holds string keys for counting and flagging behaviour-tree data. Three of them take their value
 * from ImpactKey constants, so both classes refer to the same entry.
 */
namespace ETHotfix
{
    /// <summary>
    /// 行为树数据的计数键
    /// </summary>
    public static class BattleConst
    {
        public const string TraverseTaskCount = "TraverseTaskCount";
        public const string ExtLoopCount = ImpactKey.ExtLoopCount;
        public const string LoopCount = "LoopCount";
        public const string CacheTargetsCount = "CacheTargetsCount";
        public const string TraverseCountDone = "TraverseCountDone";
        public const string ChildWaitCount = "ChildWaitCount";
        public const string TreeValue = ImpactKey.TreeValue;
        public const string IsSkillGuard = "IsSkillGuard";
        public const string OverCure = ImpactKey.OverCure;
    }
}
