/*
 * Ability tags numbered 1 to 20 with no zero member, so an unset AbilityTag value equals none of
 * the tags.
 */
namespace ETModel
{
    /// <summary>
    /// 单位能力标签
    /// </summary>
    public enum AbilityTag
    {
        SkillCDZero = 1,
        ShieldSteal = 2,
        NormalDamageDec = 3,
        AtkRefreshCD = 4,
        SkillRefreshCD = 5,
        KillLowMonster = 6,
        LockTargetUntilDead = 7,
        SameMasterTarget = 8,
        Mutiny = 9,
        Multi_GoodCount = 10,
        Multi_BadCount = 11,
        Multi_AttrUpCount = 12,
        Multi_AttrDownCount = 13,
        Multi_InAbnormalCount = 14,
        Multi_LastDamageCount = 15,
        ElectricReturnValue = 16,
        SkillFixedCDZero = 17,
        SkillTargetSite = 18,
        RaceTeleport = 19,
        ResistHitBack = 20,
    }
}
