namespace ETModel
{
    /// <summary>
    /// 挑战副本关卡状态（顺序有意义：小于 Repeat 即未通过）
    /// </summary>
    public enum ChallengeDungeonState
    {
        Lock,
        Single,
        Multi,
        Repeat,
        Complete,
    }
}
