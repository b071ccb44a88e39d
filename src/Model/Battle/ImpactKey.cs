/*
 * String keys for DData entries shared by skill releases and behaviour trees. Each constant's
 * value equals its name. So code that writes a literal such as "MainIID" or "InSkill", as
 * ETRuntimeTree.GetReleaseData and SkillData.AfterRelease do, reads the same entry as code that
 * uses the constant.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能释放数据与行为树数据的键
    /// </summary>
    public static class ImpactKey
    {
        public const string SkillData = "SkillData";
        public const string IsCrit = "IsCrit";
        public const string ExtLoopCount = "ExtLoopCount";
        public const string CustomLastTime = "CustomLastTime";
        public const string ReleaseDamage = "ReleaseDamage";
        public const string ExtDamage = "ExtDamage";
        public const string FixDamageValue = "FixDamageValue";
        public const string ExtBuffValue = "ExtBuffValue";
        public const string ExtBuffValuePercent = "ExtBuffValuePercent";
        public const string AreaUpdateAbort = "AreaUpdateAbort";
        public const string TreeValue = "TreeValue";
        public const string KillTarget = "KillTarget";
        public const string Flag = "Flag";
        public const string ActionDataExcuteCount = "ActionDataExcuteCount";
        public const string ReleaseTime = "ReleaseTime";
        public const string CauseSkillDamage = "CauseSkillDamage";
        public const string InvokeIndex = "InvokeIndex";
        public const string ImpactTarget = "ImpactTarget";
        public const string Target = "Target";
        public const string OverCure = "OverCure";
        public const string ReduceValue = "ReduceValue";
        public const string MainIID = "MainIID";
        public const string InSkill = "InSkill";
        /// <summary>
        /// CommonTrigger reads this key with the literal "Disable", and there missing release data
        /// counts as disabled.
        /// </summary>
        public const string Disable = "Disable";
    }
}
