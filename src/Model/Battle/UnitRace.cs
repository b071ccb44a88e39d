/*
 * Race codes kept as plain integers: None is 0, the ordinary races run 1 to 8 including Wall, and
 * the special groups SG, DF, Common and Dimming follow at 9 to 12.
 */
namespace ETHotfix
{
    /// <summary>
    /// 种族；SG、DF 为暗影种族，Common 为通用，Dimming 为暗影魂石的种族
    /// </summary>
    public enum UnitRace
    {
        None = 0,
        Demigod = 1,
        Human = 2,
        Demon = 3,
        Elf = 4,
        Darkin = 5,
        Machinery = 6,
        OtherWorld = 7,
        Wall = 8,
        SG = 9,
        DF = 10,
        Common = 11,
        Dimming = 12,
    }
}
