/*
 * Buff type ids. BuffComponent.IsShield treats Shield and the range SkyShield to Floor3Shield as
 * shields.
 */
namespace ETHotfix
{
    /// <summary>
    /// Buff 类型
    /// </summary>
    public enum BuffType
    {
        None = 0,
        Shield = 1,
        Dazy = 2,
        LastFire = 3,
        Frozen = 4,
        Bleeding = 5,
        SkyShield = 6,
        HighShield = 7,
        MagicShield = 8,
        PhysicsShield = 9,
        Floor1Shield = 10,
        Floor2Shield = 11,
        Floor3Shield = 12,
        ReduceCdRate_I = 13,
        Attr = 14,
        DazyAll = 15,
        LastPoison = 16,
    }
}
