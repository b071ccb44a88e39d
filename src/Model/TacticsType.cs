namespace ETModel
{
    /// <summary>
    /// 战术开关（PlayerProfile.Tactics 的位）
    /// </summary>
    public enum TacticsType
    {
        CV_OFF = 0,
    }
}
