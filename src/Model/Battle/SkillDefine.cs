/*
 * Shared string keys for per-release skill data. Most are literals; FlagKey, ExecuteCountKey,
 * ReleaseTimeKey and IsCritKey alias ImpactKey constants, so both names address the same entry.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能释放数据的键
    /// </summary>
    public static class SkillDefine
    {
        public const string IsAdd = "IsAdd";
        public const string RemoveShieldBuffId = "RemoveShieldBuffId";
        public const string AtkIndexKey = "AtkIndex";
        public const string FlagKey = ImpactKey.Flag;
        public const string IsInterruptKey = "IsInterrupt";
        public const string ExecuteCountKey = ImpactKey.ActionDataExcuteCount;
        public const string ReleaseTimeKey = ImpactKey.ReleaseTime;
        public const string IsCritKey = ImpactKey.IsCrit;
    }
}
