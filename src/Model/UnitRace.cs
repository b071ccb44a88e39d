namespace ETModel
{
    /// <summary>
    /// 种族
    /// </summary>
    public enum UnitRace
    {
        None = 0,
        SG = 9,
        DF = 10,
    }
}
