/*
 * Skill subtypes with explicit numbers; None is zero, so an unset subtype reads as None.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能子类型
    /// </summary>
    public enum SkillSubType
    {
        None = 0,
        SummonRandomLand = 1,
        SummonRandomAir = 2,
        Shoot_RandomInteval = 3,
        ResetCd_HeroBack = 4,
        ShootTarget_Pos = 5,
    }
}
