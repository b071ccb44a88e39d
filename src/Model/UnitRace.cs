namespace ETModel
{
    /// <summary>
    /// 单位种族；SG 与 DF 是 Demigod 与 Darkin 的别名
    /// </summary>
    public enum UnitRace
    {
        None = 0,
        Human = 1,
        Demon = 2,
        Elf = 3,
        Machinery = 4,
        OtherWorld = 5,
        Demigod = 6,
        Darkin = 7,
        Common = 8,
        Wall = 9,
        Dimming = 10,
        SG = Demigod,
        DF = Darkin,
    }
}
