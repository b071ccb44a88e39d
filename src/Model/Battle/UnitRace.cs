namespace ETHotfix
{
    /// <summary>
    /// 种族（1-7 为七个阵营）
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
    }
}
