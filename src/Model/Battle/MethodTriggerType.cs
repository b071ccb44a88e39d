namespace ETHotfix
{
    /// <summary>
    /// Buff 的移除时机
    /// </summary>
    public enum MethodTriggerType
    {
        None = 0,
        AtkAndSkill = 1,
        SkillRelease = 2,
        RemoveShield = 3,
    }
}
